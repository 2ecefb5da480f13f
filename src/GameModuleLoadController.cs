/*
 * Runs the config sync step of login. Init resets module state, refreshes local config checksums
 * and asks the server for its config list. SyncConfigFiles downloads each listed file and then
 * loads all configs while updating the shared progress bar. Success moves login to PlayerLogin.
 * Any failure shows a dialog whose close moves it to Idle. IsDone reports true after success or
 * after a failed list request.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameModuleLoadController : MonoBehaviour
{
    private const int LOAD_CONFIG_COUNT = 4;

    public enum State
    {
        None,
        UpdateConfig,
        LoadConfig,
        Finish,
    }

    State state_ = State.None;

    public bool isDone_ = false;
    bool isError_ = false;

    public int maxSyncNum = 10;

    public float updateConfigValue = 0.8f;
    
    public float loadManagerValue = 1.0f;

    /// <summary>
    /// 静态创建，外部调用
    /// </summary>
    /// <returns></returns>
    public static GameModuleLoadController Create()
    {
        GameObject obj = AssetBundleLoad.Instance.CreateGameObject("GameModuleLoadPanel");
		
		GameModuleLoadController aoc = obj.GetComponent<GameModuleLoadController>(); 
		
	    aoc.Init();

	    return aoc;
    }

    /// <summary>
    /// In debug mode, switching to a server other than the last area removes the saved config file
    /// and reinitializes the config manager. Modules are then unloaded and preloaded, and checksums
    /// are updated before the list is requested.
    /// </summary>
    public void Init()
    {
        isDone_ = false;
        SysLoginManager.GetInstance().progressTxt.text = string.Empty;
        SysLoginManager.GetInstance().EnableProgress(true);
        if ((SessionManager.GetInstance().GetLastAreaId() != SessionManager.GetInstance().GetCurrentServerId())
            && PlatformMetaData.Instance.isDebugMode)
        {
            //移除客户端config
            BJDebug.Log("remove it configs");
            BJUtility.RemoveConfig("GameConfigConfigFile");

            //调用下manager重新初始化下
            ConfigFileManager.GetInstance().ManagerInit();
        }

        GameModuleManager.GetInstance().PreUnLoad();
        GameModuleManager.GetInstance().UnLoad();
        GameModuleManager.GetInstance().PreLoad();
        ConfigFileManager.GetInstance().UpdateConfigMD5();

        SendGetSeverConfigInfo();
        isDone_ = false;
    }

    void SendGetSeverConfigInfo()
    {
        // Failure of this request goes only to GetServerConfigInfoFail, because global handling is
        // turned off.
        SocketNetCommand loadCommand = new SocketNetCommand(20006, GetServerConfigInfoSuccess, GetServerConfigInfoFail);
        loadCommand.SetDoGlobalHandle(false);
        loadCommand.UnAddGID();
        SocketManager.GetInstance().Send(loadCommand);
    }

    void GetServerConfigInfoSuccess(JsonValue jsonValue)
    {
        //取得config列表
        isDone_ = false;
        BJDebug.LogCR("----Get Config List From Server:" + JsonUtility.ToString(jsonValue));
        BJDebug.LogCR("----Get Config List From Server Path:" + jsonValue.Get("downloadUrl").GetString());

        StartCoroutine(SyncConfigFiles(jsonValue));
    }

    /// <summary>
    /// Download progress fills the first half of the bar, so file 3 of 6 shows 0.25. The first
    /// failed file stops the loop and leaves isDone_ false until the dialog leads to
    /// ModuleLoadFail.
    /// </summary>
    IEnumerator SyncConfigFiles(JsonValue jsonValue)
    {
        isDone_ = false;
        var downloadConfigList = ConfigFileManager.GetInstance().GetDownloadList(jsonValue);
        int i = 0;
        foreach (string downloadFile in downloadConfigList)
        {
            i++;
            var configProgressTxt = string.Format(LanguageManager.GetInstance().GetText(LanguageBasicKey.sync_config_progress.ToString()), i, downloadConfigList.Count);
            SetProgress(((float)i / (float)downloadConfigList.Count) * 0.5f, configProgressTxt);
            yield return StartCoroutine(ConfigFileManager.GetInstance().DownLoadConfigFile(downloadFile));
            if (ConfigFileManager.GetInstance().IsError())
            {
                SysLoginManager.GetInstance().HideLogoForDialog();
                BasicWidgetFactory.GetInstance().CreateInfoDlg(go =>
                {
                    ModuleLoadFail();
                }, LanguageManager.GetInstance().GetText(LanguageErrorKey.sync_config_error.ToString()));
                yield break;
            }

        }
        // Only after all downloads finish are the syncs finalized and configs loaded, with
        // progress reported through SetLoadManagerProgress.
        yield return StartCoroutine(ConfigFileManager.GetInstance().FinishSyncConfigs());
        //同步完毕执行loadconfig，更新config
        yield return StartCoroutine(GameModuleManager.GetInstance().LoadConfigs(SetLoadManagerProgress));
        isDone_ = true;
        ModuleLoadSuccess();
    }

    void GetServerConfigInfoFail(JsonValue jsonValue)
    {
        // isError_ makes IsDone true right away, even before the dialog is closed.
        isError_ = true;
        isDone_ = true;
        SysLoginManager.GetInstance().HideLogoForDialog();
        BasicWidgetFactory.GetInstance().CreateInfoDlg(go => { ModuleLoadFail(); }
                                                        , LanguageManager.GetInstance().GetText(LanguageErrorKey.sync_config_error.ToString()));
    }
    
    #region 设置显示进度条

    /// <summary>
    /// Expects a 0–100 percent and maps it onto the full bar, so 40 becomes 0.4, replacing the
    /// half-bar range used during downloads.
    /// </summary>
    void SetLoadManagerProgress(float percent)
    {
        var basePercent = 1* (percent / 100);
        SetProgress(basePercent, LanguageManager.GetInstance().GetText(LanguageBasicKey.load_config_progress.ToString()));
    }

    #endregion

    #region 资源加载相关

    void ModuleLoadSuccess()
    {
        SysLoginManager.GetInstance().UpdateState(LoginState.PlayerLogin);
        End();
    }

    void ModuleLoadFail()
    {
        SysLoginManager.GetInstance().RevertHideLogoForDialog();
        SysLoginManager.GetInstance().EnableProgress(false);
        BJDebug.LogCR("--- Find Status Error: GameModuleLoadController ModuleLoadFail");
        SysLoginManager.GetInstance().UpdateState(LoginState.Idle);
        End();
    }

    #endregion
	
	/// <summary>
	/// slide is passed on unchanged as a 0–1 value.
	/// </summary>
	void SetProgress(float slide, string txt)
	{
		int value = Convert.ToInt32(slide * 100);
		
		SysLoginManager.GetInstance().SetProgressValue(txt, slide);
	}

    public void End()
    {
        // Teardown is handed to the UIComponent on the same object.
        gameObject.GetComponent<UIComponent>().End();
    }

    public bool IsDone()
    {
        return isDone_ || IsError();
    }

    public bool IsError()
    {
        return isError_;
    }
}
