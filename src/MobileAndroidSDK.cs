/*
 * Forwards SDK requests to the running Android activity through Unity's Java bridge, calling a
 * Java method of the given name on UnityPlayer.currentActivity. The static Call helpers hold the
 * JNI plumbing, and each instance method maps one interface member to a method name and an
 * argument list. Queries use GetCallString and GetCallBool, which return the Java result directly.
 * All other methods send the call and get nothing back. The activity is looked up again on every
 * call, so nothing is cached between calls.
 */
using System;
using UnityEngine;

public class MobileAndroidSDK : MobileSDKInterface
{
	/// <summary>
	/// The array is passed as the Java argument list, so its length and element types decide which
	/// Java overload is matched. A boxed Int32 arrives as an int and a double as a double.
	/// </summary>
	public static void Call(string method, System.Object[] args)
	{
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		currentActivity.Call(method, args);
	}

	public static void Call(string method)
	{
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		currentActivity.Call(method);
	}

	public static void Call(string method, String val)
	{
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		currentActivity.Call(method, val);	
	}

	public static String GetCallString(String method)
	{
		// The empty initial value is replaced by whatever the Java call returns.
		String str = String.Empty;
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		str = currentActivity.Call<String>(method);

		return str;
	}

	public static bool GetCallBool(String method)
	{
		bool val = false;
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		val = currentActivity.Call<bool>(method);

		return val;
	}

	public static bool GetCallBool(String method, String val)
	{
		bool result = false;
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		result = currentActivity.Call<bool>(method, val);

		return result;
	}

    /// <summary>
    /// sdkType is boxed into a one-element array so the Java side receives it as an int argument.
    /// </summary>
    public void Init(Int32 sdkType)
	{
		Call("U3dInitSDK", new System.Object[] { sdkType });
	}

	public void SetLanguage(String language)
	{
		Call("U3dSetLanguage", language);
	}

	public void InvokeSDKMethod(Int32 sdkType, String content)
	{
		Call("U3dInvokeSDKMethod", new System.Object[] { sdkType, content });
	}

	public void Login()
	{
		Call("U3dLogin");
	}

	public void Logout()
	{
        Call("U3dLogout"); 
	}

	public bool IsLogined()
	{
		return GetCallBool("U3dIsLogined");
	}

	public void SetDebugMode()
	{
		Call("U3dSetDebugMode");	
	}

	public void GoToStore(String extra)
    {
		Call("U3dGoToStore", extra);
	}

	public void UniPay(String content)
	{
		Call("U3dUniPay", content);
	}

	/// <summary>
	/// All three Pay overloads call the same Java name U3dPay. The argument count and types choose
	/// the Java overload: two strings; three strings with an int and a float; or five strings with
	/// a double.
	/// </summary>
	public void Pay(string orderId,string itemId)
	{
		Call("U3dPay", new System.Object[] { orderId, itemId });
    }

    public void Pay(string username, string token, int serverid, float price, string extendInfo)
    {
        Call("U3dPay", new System.Object[] { username, token, serverid, price, extendInfo });
    }

    public void Pay(string product_id, string serverId, string roleId, string extendInfo, string adjustTrackToken, double adjustTrackAmount)
    {
        Call("U3dPay", new System.Object[] { product_id, serverId, roleId, extendInfo, adjustTrackToken, adjustTrackAmount });
    }

    public void PayConfirm(string orderId, string itemId, double price, string extra)
	{
		Call("U3dPayConfirm", new System.Object[] { orderId, itemId, price, extra });
	}

	public void CallHelpShift(HelpShiftType type)
	{
		// The enum is cast to Int32 because the Java method receives a plain number.
		Call("U3dHelpShift", new System.Object[] { (Int32)type });
	}

	public void SetScreenOrientation(Int32 orientation)
	{
		Call("U3dScreenOrientation", new System.Object[] { orientation });
	}

	public void EnterPlatform(String extra)
	{
		Call("U3dEnterPlatform", extra);
	}

	public void BugReport(String extra)
	{
		Call("U3dBugReport", extra);
	}

	public void EnterAppBBS(String extra)
	{
        Call("U3dEnterAppBBS", extra);
	}

	public void SwitchAccount()
	{
		Call("U3dSwitchAccount");
	}

	public void GoURL(String url)
	{
		Call("U3dGoURL", url);
	}

	public void RateApp()
	{
		Call("U3dRateApp");
	}

	public void ConfirmExit()
	{
		Call("U3dConfirmExit");
	}

	public void Exit()
	{
		Call("U3dExit");
	}

	public void Stat(Int32 sdkType, String content)
	{
		Call("U3dStat", new System.Object[] { sdkType, content });
	}

	public void Share(String content, string imagePath)
	{
		Call("U3dShare", new System.Object[] { content, imagePath });
	}

	public void LoadAppShop(string itemIds)
	{
		Call("U3dLoadAppShop", itemIds);
	}

	public String GetPushToken()
	{
		return GetCallString("U3dGetPushToken");
	}

	public bool IsOpenWebPay(String level)
	{
		return GetCallBool("U3dIsOpenWebPay", level);
	}

	public String GetThirdChannel()
	{
		return GetCallString("U3dGetThirdChannel");
	}

	public void SetAccount(String accountId, String accountName, String serverId,  Int32 level)
	{
		// This uses the Java method TDSetAccount rather than a U3d name; level is boxed as an int.
		Call("TDSetAccount", new System.Object[] { accountId, accountName, serverId, level });
	}

    public void GetIABProducts(string products)
    {
        // Nothing is returned to C# from this call or from GetFCMToken; only the Java method is
        // triggered.
        Call("GetIABProducts", products);
    }

    public void GetFCMToken()
    {
        Call("GetFCMToken");
    }

    public void FbLogin()
    {
        Call("U3dFbLogin");
    }

    public void FbLogout()
    {
        Call("U3dFbLogout");
    }

    public void GetMyFbPlayFriends()
    {
        Call("U3dGetMyFbPlayFriends");
    }

    public void GetInvitableFriends()
    {
        Call("U3dGetInvitableFriends");
    }

    public void DoGameRequest(string message, string tokens)
    {
        Call("U3dDoGameRequest", new System.Object[] { message, tokens });
    }

    public bool IsFbLoggedIn()
    {
        // The answer comes straight from the Java method's boolean return.
        return GetCallBool("U3dIsFbLoggedIn");
    }
}
