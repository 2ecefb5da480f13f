
/// <summary>
/// Asks the load socket for the latest version with command 304 and proceeds to LoadServer unless a
/// newer client exists. A newer version shows a quit-only dialog when forced, or a dialog offering
/// quit or continue when optional; a failed request is ignored and the flow continues.
/// </summary>
public class VersionCheckStateAction : StateAction
{
    public override void OnEnter()
    {
        BJDebug.LogCG("[State] VersionCheck");
		
        GetVersion();
    }

    private void GetVersion()
    {
        SocketNetCommand netCommand = new SocketNetCommand(304, GetVersionSuccess, GetVersionFail);
        netCommand.UnAddGID();
		
        netCommand.AddField("versionCode", PlatformMetaData.Instance.versionCode);
        netCommand.AddField("storeId", GamePlatform.GetInstance().GetStoreId());
		
        SocketManager.GetInstance().SendToLoad(netCommand);
    }

    private void GetVersionSuccess(JsonValue jsonData)
    {
        int versionCode = jsonData.Get("versionCode").GetInt();
        // Any positive openSocial turns on the session's QA flag.
        bool openSocial = jsonData.Get("openSocial").GetInt() > 0;
        SessionManager.GetInstance().SetForQA(openSocial);

        // A versionCode of 0 or less means no update info; e.g. server 12 against client 11
        // triggers the update dialog, while 11 against 11 continues.
        if (versionCode > 0 && versionCode > PlatformMetaData.Instance.versionCode)
        {
            bool isForceUpdate = jsonData.Get("force").GetInt() == 1;

            if (SysLoginManager.GetInstance() != null)
            {
                SysLoginManager.GetInstance().ShowLogo(false);
            }

            if (isForceUpdate)
            {
                // Both buttons quit, so a forced update leaves no way to continue.
                BasicWidgetFactory.GetInstance().CreateConfirmDlg((go) =>
                {
                    UnityEngine.Application.Quit();
                }, (go) => 
                {
                    UnityEngine.Application.Quit();
                }, LanguageManager.GetInstance().GetText("force_update_version"));
            }
            else
            {
                BasicWidgetFactory.GetInstance().CreateConfirmWithCanelBtn((go) =>
                {
                    UnityEngine.Application.Quit();
                }, (go) =>
                {
                    SysLoginManager.GetInstance().ShowLogo(true);
                    NextState();
                }, LanguageManager.GetInstance().GetText("unforce_update_version"));
            }

            // The platform update check runs right after the dialog is created, for forced and
            // optional updates alike, and receives the raw force value.
            GamePlatform.GetInstance().CheckUpdate(jsonData.Get("force").GetInt());
        }
        else
        {
            // The server's version string is shown only when no update is needed.
            SysLoginManager.GetInstance().RefreshVersion(jsonData.Get("version").GetString());
            NextState();
        }
    }

    private void GetVersionFail(JsonValue jsonData)
    {
        NextState();
    }

    private void NextState()
    {
        SysLoginManager.GetInstance().UpdateState(LoginState.LoadServer);
    }
}
