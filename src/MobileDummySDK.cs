/*
 * Provides a do-nothing MobileSDKInterface for platforms without a native bridge, so callers can
 * run without checks. Every action is empty except GoURL. Every query reports a neutral value:
 * false for login and payment checks, an empty push token and a null channel.
 */
using System;
using UnityEngine;


public class MobileDummySDK : MobileSDKInterface
{
    public void Init(Int32 sdkType)
	{

	}

	public void SetLanguage(String language)
	{

	}

	public void InvokeSDKMethod(Int32 sdkType, String content)
	{

	}

	public void Login()
	{
	}

	public void CallHelpShift(HelpShiftType type)
	{
	}

	public void Logout()
	{

	}

	public bool IsLogined()
	{
		return false;
	}

	public void SetDebugMode()
	{
		
	}

	public void GoToStore(String extra)
	{

	}

	public void UniPay(String content)
	{

	}

	public void Pay(string orderId, string itemId)
	{

	}

    public void Pay(string username, string token, int serverid, float price, string extendInfo)
    {

    }

    public void Pay(string product_id, string serverId, string roleId, string extendInfo, string adjustTrackToken, double adjustTrackAmount)
    {

    }
    
    public void PayConfirm(string orderId, string itemId, double price, string extra)
	{

	}

	public void SetScreenOrientation(Int32 orientation)
	{

	}

	public void EnterPlatform(String extra)
	{

	}

	public void BugReport(String extra)
	{

	}

	public void EnterAppBBS(String extra)
	{

	}

	public void SwitchAccount()
	{

	}

	public void GoURL(String url)
	{
 		// Opens the address with Unity's Application.OpenURL, so links still work without a native
 		// SDK.
 		Application.OpenURL(url);
		
	}

	public void RateApp()
	{

	}

	public void ConfirmExit()
	{

	}

	public void Exit()
	{

	}

	public void Stat(Int32 sdkType, String content)
	{

	}

	public void Share(String content, string imagePath)
	{

	}

	public void LoadAppShop(string itemIds)
	{

	}

	public String GetPushToken()
	{
		return String.Empty;
	}

	public bool IsOpenWebPay(String level)
	{
		return false;
	}

	public String GetThirdChannel()
	{
		// Unlike GetPushToken, this returns null rather than an empty string, so callers must
		// handle null.
		return null;
	}

	public void SetAccount(String accountId, String accountName, String serverId,  Int32 level)
	{

	}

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
