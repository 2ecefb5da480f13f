/*
 * Bridges the SDK interface to native iOS code. Each extern is bound with DllImport("__Internal"),
 * which resolves the function from code linked into the app binary rather than from a separate
 * library. Most public methods pass their arguments unchanged to the matching extern. The help,
 * exit, account, push token, channel, product, FCM and Fb members have no native binding here and
 * either do nothing or return a fixed value.
 */
using System;
using System.Runtime.InteropServices;


public class MobileIOSSDK : MobileSDKInterface
{
	/// <summary>
	/// Native names here start with U3d, but some differ from the Java names used on Android, for
	/// example U3dInit and U3dSetScreenOrientation.
	/// </summary>
	[DllImport("__Internal")]
    private static extern void U3dInit(Int32 sdkType);

	[DllImport("__Internal")]
	private static extern void U3dSetLanguage(String language);

    [DllImport("__Internal")]
    private static extern void U3dInvokeSDKMethod(Int32 sdkType, String content);

	[DllImport("__Internal")]
	private static extern void U3dLogin();

	[DllImport("__Internal")]
	private static extern void U3dLogout();

	[DllImport("__Internal")]
	private static extern bool U3dIsLogined();

	[DllImport("__Internal")]
	private static extern void U3dSetDebugMode();

	[DllImport("__Internal")]
	private static extern void U3dGoToStore(String extra);

	[DllImport("__Internal")]
	private static extern void U3dUniPay(String content);

	/// <summary>
	/// Three externs share the name U3dPay, and each Pay overload binds to the one whose parameter
	/// list matches its own.
	/// </summary>
	[DllImport("__Internal")]
	private static extern void U3dPay(string orderId,string itemId);

    [DllImport("__Internal")]
    private static extern void U3dPay(string username, string token, int serverid, float price, string extendInfo);

    [DllImport("__Internal")]
    private static extern void U3dPay(string product_id, string serverId, string roleId, string extendInfo, string adjustTrackToken, double adjustTrackAmount);
    
    [DllImport("__Internal")]
	private static extern void U3dPayConfirm(string orderId, string itemId, double price, string extra);

	[DllImport("__Internal")]
	private static extern void U3dSetScreenOrientation(Int32 orientation);

	[DllImport("__Internal")]
	private static extern void U3dEnterPlatform(String extra);

	[DllImport("__Internal")]
	private static extern void U3dBugReport(String extra);

	[DllImport("__Internal")]
	private static extern void U3dEnterAppBBS(String extra);

	[DllImport("__Internal")]
	private static extern void U3dSwitchAccount();

	[DllImport("__Internal")]
	private static extern void U3dGoURL(String url);

	[DllImport("__Internal")]
	private static extern void U3dRateApp();

	[DllImport("__Internal")]
	private static extern void U3dStat(Int32 sdkType, String content);

	[DllImport("__Internal")]
	private static extern void U3dShare(String content, string imagePath);

	[DllImport("__Internal")]
	private static extern void U3dLoadAppShop(string itemIds);

	[DllImport("__Internal")]
	private static extern bool U3dIsOpenWebPay(String level);

    public void Init(Int32 sdkType)
	{
		U3dInit(sdkType);
	}

	public void SetLanguage(String language)
	{
		U3dSetLanguage(language);
	}

	public void InvokeSDKMethod(Int32 sdkType, String content)
	{
		U3dInvokeSDKMethod(sdkType, content);
    }

	public void Login()
	{
		U3dLogin();
	}

	/// <summary>
	/// No native call is made, so help requests are ignored on this platform.
	/// </summary>
	public void CallHelpShift(HelpShiftType type)
	{
	}

	public void Logout()
	{
		U3dLogout();
	}

	public bool IsLogined()
	{
		return U3dIsLogined();
	}

	public void SetDebugMode()
	{
		U3dSetDebugMode();
	}

	public void GoToStore(String extra)
	{
		U3dGoToStore(extra);
	}

	public void UniPay(String content)
	{
		U3dUniPay(content);
	}

	public void Pay(string orderId,string itemId)
	{
		U3dPay(orderId, itemId);
    }

    public void Pay(string username, string token, int serverid, float price, string extendInfo)
    {
        U3dPay(username, token, serverid, price, extendInfo);
    }

    public void Pay(string product_id, string serverId, string roleId, string extendInfo, string adjustTrackToken, double adjustTrackAmount)
    {
        U3dPay(product_id, serverId, roleId, extendInfo, adjustTrackToken, adjustTrackAmount);
    }

    public void PayConfirm(string orderId, string itemId, double price, string extra)
    {	
		U3dPayConfirm(orderId, itemId, price, extra);
	}

	public void SetScreenOrientation(Int32 orientation)
	{
		U3dSetScreenOrientation(orientation);
	}

	public void EnterPlatform(String extra)
	{
		U3dEnterPlatform(extra);
	}

	public void BugReport(String extra)
	{
		U3dBugReport(extra);
	}

	public void EnterAppBBS(String extra)
	{
		U3dEnterAppBBS(extra);
	}

	public void SwitchAccount()
	{
		U3dSwitchAccount();
	}

	public void GoURL(String url)
	{
		U3dGoURL(url);
	}

	public void RateApp()
	{
		U3dRateApp();
	}

	/// <summary>
	/// Exit requests are ignored; nothing closes the app from here or from Exit below.
	/// </summary>
	public void ConfirmExit()
	{

	}

	public void Exit()
	{

	}

	public void Stat(Int32 sdkType, String content)
	{
		U3dStat(sdkType, content);
	}

	public void Share(String content, string imagePath)
	{
		U3dShare(content, imagePath);
	}

	public void LoadAppShop(string itemIds)
	{
		U3dLoadAppShop(itemIds);
	}

	/// <summary>
	/// There is no native lookup, so the push token is always empty here, and GetThirdChannel below
	/// returns null.
	/// </summary>
	public String GetPushToken()
	{
		return String.Empty;
	}

	public bool IsOpenWebPay(String level)
	{
		return U3dIsOpenWebPay(level);
	}

	public String GetThirdChannel()
	{
		return null;
	}

	/// <summary>
	/// Account data is not sent to native code on this platform.
	/// </summary>
	public void SetAccount(String accountId, String accountName, String serverId,  Int32 level)
	{

	}

    /// <summary>
    /// Product, FCM token and Fb requests are all ignored, and IsFbLoggedIn always reports false.
    /// </summary>
    public void GetIABProducts(string products)
    {

    }

    public void GetFCMToken()
    {
    }

    public void FbLogin()
    {

    }

    public void FbLogout()
    {

    }

    public void GetMyFbPlayFriends()
    {

    }

    public void GetInvitableFriends()
    {

    }

    public void DoGameRequest(string message, string inviteTokens)
    {

    }

    public bool IsFbLoggedIn()
    {
        return false;
    }
}
