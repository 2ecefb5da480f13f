/*
 * Provides one static entry point for native SDK features. Init stores a platform implementation
 * of MobileSDKInterface in sdk_, and most other methods forward to it. When third-party login is
 * off, Login, Logout and IsLogined fall back to the game's own login screen, a registered delegate
 * or GamePlatform; SwitchAccount always tries a registered delegate first. Init must run before
 * the forwarders that use sdk_ directly. GoURL, SetAccount and the methods after it check for null
 * and do nothing or return false instead. All of this state is static and shared by the whole app.
 */
using System;
using UnityEngine;

// Adapter class for third sdk
public class MobileSDK
{
	public delegate void SdkDelegate();

	public const string GAME_CENTER_LOGIN_FRESH = "game_center_login_fresh";

	public static readonly Int32 VERSION_UPDATE_FORCE = 0;
	public static readonly Int32 VERSION_UPDATE_MANUAL = 1;

	public static readonly Int32 SCREEN_ORIENTATION_PORTRAIT = 0;
	public static readonly Int32 SCREEN_ORIENTATION_LANDSCAPE_LEFT = 1;
	public static readonly Int32 SCREEN_ORIENTATION_PORTRAIT_UPSIDE_DOWN = 2;
	public static readonly Int32 SCREEN_ORIENTATION_LANDSCAPE_RIGHT = 3;

	public static readonly Int32 GAME_CENTER_LOGIN_STATE_TYPE = 100;
	public static readonly Int32 GAME_CENTER_SIGN_OUT_STATE_TYPE = 101;
	public static readonly Int32 GAME_CENTER_LOGIN_CONNECT = 200;
	public static readonly Int32 GAME_CENTER_LOGIN_RECONNECT = 201;
	public static readonly Int32 GAME_CENTER_LOGIN_SIGN_OUT = 202;
	public static readonly Int32 GAME_CENTER_LOGIN_ACCOUNT = 203;

	/// <summary>
	/// Set by Init and never cleared; IsInit reports whether it is set.
	/// </summary>
	private static MobileSDKInterface sdk_ = null;

	private static bool isLoginedGameCenter_;

	/// <summary>
	/// Hooks assigned by game code: Logout calls onLogoutDel, and SwitchAccount calls onSwitchDel
	/// when it is set.
	/// </summary>
	public static SdkDelegate onLoginDel = null;
	public static SdkDelegate onLogoutDel = null;
	public static SdkDelegate onSwitchDel = null;

	/// <summary>
	/// Picks the Android bridge on Android and the desktop SDK (MobileDummySDK) elsewhere.
	/// </summary>
	public static void Init()
    {
		// Every other platform, iOS included, falls through to MobileDummySDK, since only Android
		// is tested here.
		if (Application.platform == RuntimePlatform.Android)
		{
			sdk_ = new MobileAndroidSDK();
		}

		// Calling Init again on Android replaces the bridge; on other platforms the existing
		// instance is kept.
		if (sdk_ == null)
		{
			sdk_ = new MobileDummySDK();
		}

        // The native SDK's own init runs only when the metadata enables a third-party SDK, and
        // always with type 0.
        if (PlatformMetaData.Instance.IsThirdSdk)
        {
            InitSDK(0);
        }
    }

    public static bool IsInit()
    {
        return sdk_ != null;
    }

	public static void InitSDK(Int32 sdkType)
	{
		// Throws NullReferenceException if Init has not run, as do the other forwarders that lack
		// a null check.
		sdk_.Init(sdkType);
	}

	public static void SetLanguage(String language)
	{
		sdk_.SetLanguage(language);
	}

	public static void InvokeSDKMethod(Int32 sdkType, String content)
	{
		sdk_.InvokeSDKMethod(sdkType, content);
    }

	public static void Login()
	{
        // Unlike GamePlatform.Login, this ignores SelectServer and any stored login id.
        if (PlatformMetaData.Instance.IsThirdSdkLogin())
        {
            sdk_.Login();
        }
        else
        {
            UserLoginController.Create();
        }
	}
    
	public static void Logout()
	{
        if (PlatformMetaData.Instance.IsThirdSdkLogin())
        {
            sdk_.Logout();
        }
        else
        {
            // Without third-party login, logout is left to the registered delegate. If none is
            // set, only a log line is written.
            if (onLogoutDel != null)
            {
                onLogoutDel();
            }
			else
			{
				Debug.Log("【NoSDK】:Logout is null");
			}
        }
	}

	public static bool IsLogined()
    {
        // Reads IsThirdSdk directly. IsThirdSdkLogin returns the same flag, so Login, Logout and
        // this method agree.
        if (PlatformMetaData.Instance.IsThirdSdk)
        {
            return sdk_.IsLogined();
        }
        else
        {
            Debug.Log("【NoSDK】:IsLogined is :" + GamePlatform.GetInstance().IsLogined());

            return GamePlatform.GetInstance().IsLogined();
        }
    }

	public static void SetDebugMode()
	{
		sdk_.SetDebugMode();
	}

	public static void GoToStore(String extra)
	{
		sdk_.GoToStore(extra);
	}

	public static void UniPay(String content)
	{
		sdk_.UniPay(content);
	}

    public static void PayConfirm(string orderId, string itemId, double price, string extra)
    {
        sdk_.PayConfirm(orderId, itemId, price, extra);
    }

    public static void Pay(string username, string token, int serverid, float total, string extendInfo)
    {
        sdk_.Pay(username, token, serverid, total, extendInfo);
    }

    public static void Pay(string product_id, string serverId, string roleId, string extendInfo, string adjustTrackToken, double adjustTrackAmount)
    {
        sdk_.Pay(product_id, serverId, roleId, extendInfo, adjustTrackToken, adjustTrackAmount);
    }

    public static void SetScreenOrientation(Int32 orientation)
	{
		sdk_.SetScreenOrientation(orientation);
	}

	public static void EnterPlatform(String extra)
	{
		sdk_.EnterPlatform(extra);
	}

	public static void BugReport(String extra)
	{
		sdk_.BugReport(extra);
	}

	public static void EnterAppBBS(String extra)
	{
		sdk_.EnterAppBBS(extra);
	}

	public static void CallHelpShift(HelpShiftType type)
	{
		sdk_.CallHelpShift(type);
	}

	public static void SwitchAccount()
	{
        // A registered delegate replaces the default entirely. Otherwise logout runs before login,
        // so the new login starts signed out, and the bridge's own SwitchAccount is not used.
        if (onSwitchDel != null)
        {
            onSwitchDel();
        }
        else
        {
            Logout();
            Login();

            Debug.Log("【NoSDK】:SwitchAccount is null");
        }
	}

	public static void GoURL(String url)
	{
		if (sdk_ != null)
        {
            sdk_.GoURL(url);
        }
        else
        {
            BJDebug.LogCR("sdk_ is null");
        }
    }

	public static void RateApp()
	{
		sdk_.RateApp();
	}

	public static void ConfirmExit()
	{
		sdk_.ConfirmExit();
	}

	public static void Exit()
	{
		sdk_.Exit();
	}

	public static void Stat(Int32 sdkType, String content)
	{
		sdk_.Stat(sdkType, content);
	}

	public static void Share(String content, string imagePath)
	{
		sdk_.Share(content, imagePath);
	}

	public static void LoadAppShop(string itemIds)
	{
		sdk_.LoadAppShop(itemIds);
	}

	public static String GetPushToken()
	{
		return sdk_.GetPushToken();
	}

	public static bool IsOpenWebPay(String level)
	{
		return sdk_.IsOpenWebPay(level);
	}

	public static String GetThirdChannel()
	{
		return sdk_.GetThirdChannel();
	}

	public static void SetLoginedGameCenter(bool val)
	{
		isLoginedGameCenter_ = val;
	}

	public static void SetAccount(int lv = 0)
	{
		// Visit mode sends no account data.
		if (GlobalConfig.isVisitModel)
		{
			return;
		}

		if (sdk_ == null)
		{
			return;
		}

		AreaServerInfo info = SessionManager.GetInstance().GetCurrentServer();
		// Falls back to an empty server id when no current server is set. The server's Name is
		// what gets sent as the id.
		string server_id = info == null ? String.Empty : info.Name;

		// level defaults to 0 when the caller passes none.
		sdk_.SetAccount(SessionManager.GetInstance().GetLoginId(), SessionManager.GetInstance().GetLoginName(), server_id, lv);
	}

    public static void GetIABProducts(string products)
    {
        if (sdk_ == null)
        {
            return;
        }

        sdk_.GetIABProducts(products);
    }

    public static void GetFCMToken()
    {
        if (sdk_ == null)
        {
            return;
        }

        sdk_.GetFCMToken();
    }

    public static void FbLogin()
    {
        if (sdk_ == null)
        {
            return;
        }

        sdk_.FbLogin();
    }

    public static void FbLogout()
    {
        if (sdk_ == null)
        {
            return;
        }

        sdk_.FbLogout();
    }

    public static void GetMyFbPlayFriends()
    {
        if (sdk_ == null)
        {
            return;
        }

        sdk_.GetMyFbPlayFriends();
    }

    public static void GetInvitableFriends()
    {
        if (sdk_ == null)
        {
            return;
        }

        sdk_.GetInvitableFriends();
    }

    public static void DoGameRequest(string message, string inviteTokens)
    {
        if (sdk_ == null)
        {
            return;
        }

        sdk_.DoGameRequest(message, inviteTokens);
    }

    public static bool IsFbLoggedIn()
    {
        if (sdk_ == null)
        {
            // Reports false rather than throwing when Init has not run.
            return false;
        }

        return sdk_.IsFbLoggedIn();
    }
}
