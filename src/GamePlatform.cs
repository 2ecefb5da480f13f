/*
 * Provides a scene-level singleton for platform services: it starts the SDK layer through
 * MobileSDK, picks a third-party or local login route, ends sessions, reports the store, and
 * controls game speed and screen sleep. The instance is registered in Awake, so GetInstance
 * returns null until the component has woken. Login reads PlatformMetaData and SessionManager to
 * choose its route, and SwitchAccount relies on Logout clearing the session before Login runs.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class GamePlatform : MonoBehaviour
{
	private static GamePlatform instance_ = null;
	private bool isInitSDK_ = false;

	void Awake()
	{
		// A second Awake logs an error but still replaces the stored instance, so the most
		// recently woken component wins.
		if (instance_)
		{
			Debug.LogError("Constructor twice!!!");
		}

		instance_ = this;
	}

	public static GamePlatform GetInstance()
	{
		return instance_;
	}

	public void Init()
	{
		MobileSDK.Init();
		isInitSDK_ = true;
	}

	public void SetInitSDK(bool val)
	{
        isInitSDK_ = val;
	}

	public bool IsInitSDK()
	{
        return isInitSDK_;
	}

	public void Startup()
	{


	}

	public void Login()
	{
        // The SDK is used only when third-party login is on and server selection is off. With a
        // stored login id, the flow skips the login screen and marks login as finished.
        if (PlatformMetaData.Instance.IsThirdSdkLogin() &&
            !PlatformMetaData.Instance.SelectServer)
        {
            MobileSDK.Login();
        }
        else
        {
            if (string.IsNullOrEmpty(SessionManager.GetInstance().GetLoginId()))
            {
                UserLoginController.Create();
            }
            else
            {
                SysLoginManager.GetInstance().UpdateState(LoginState.LoginFinish);
            }
        }
	}

	public bool IsLogined()
	{
		return SessionManager.GetInstance().HasLoginId();
	}

	public void Logout()
	{
		SessionManager.GetInstance().ClearSession();
	}

	public void SwitchAccount()
	{
		Logout();
		Login();
	}

	public void BindAccount()
	{
	}

	public String GetVerifyServer()
	{
		return String.Empty;
    }

    public String GetStoreId()
    {
        return PlatformMetaData.Instance.store.ToString();
    }

    public int GetStoreValue()
    {
        return (int)GetStore();
    }

	public String GetStoreStr()
	{
		return GetStore().ToString();
	}

    private Store GetStore()
    {
        // The second assignment overrides the first, so GetStoreValue and GetStoreStr always
        // report Store.play. GetStoreId reads the configured store instead and may differ.
        Store store = Store.third;
        store = Store.play;

        return store;
    }

	public Int32 GetAccountType()
	{
		return SessionManager.GetInstance().GetAccountType();
	}

    public void Pause(bool focusStatus)
    {
        if (focusStatus)
        {
            // While focus is lost, a time scale of 0 halts time-scaled updates such as physics and
            // Time.deltaTime; 1 restores normal speed.
            Time.timeScale = 1;
        }
        else
        {
            Time.timeScale = 0;
        }
    }

	public void CheckUpdate(Int32 nFlag)
	{
	}

	public void EnableLockScreen(bool val)
	{
		if (val == true)
		{
			// True hands sleep control back to the device setting; false keeps the screen on.
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
		}
		else
		{
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}
	}
}
