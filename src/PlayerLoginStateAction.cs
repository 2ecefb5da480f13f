
/// <summary>
/// Logs the player into the chosen server with command 20002 and, when the reply reports no role,
/// creates one with command 20003 unless the server is full. Either success enters the main scene
/// with the reply data; a new role also records its creation time and sends a non-blocking command
/// 453. Failures show a tip or dialog and return the login flow to Idle.
/// </summary>
public class PlayerLoginStateAction : StateAction
{
    private const string CreateRole = "CreateRole";
    private bool isCreateUUidName = false;

    public override void OnEnter()
    {
		
        BJDebug.LogCG("[State] PlayerLogin");
        SocketNetCommand netCommand = new SocketNetCommand(20002, LoginOver, LoginFail);
        netCommand.UnAddGID();
        netCommand.AddField("accountType", GamePlatform.GetInstance().GetAccountType());
        netCommand.AddField("loginId", SessionManager.GetInstance().GetLoginId());
        netCommand.AddField("areaId", SessionManager.GetInstance().GetCurrentServerId());
        netCommand.AddField("isUpdateMac", 1);
        netCommand.AddField("lang", LanguageManager.GetInstance().GetLanguage());

        SocketManager.GetInstance().Send(netCommand);
    }

    private void LoginOver(JsonValue jsonData)
    {
        // An exist of 1 leads straight into the main scene; any other value goes to role creation.
        int exist = JsonUtility.GetInt(jsonData, "exist", 1);

        // Guide_Manager_Init is broadcast for both outcomes, before the existing-role branch adds
        // Guide_Manager_Init2.
        EventNotificationCenter.GetInstance().Broadcast("Guide_Manager_Init");

        if (exist == 1)
        {
            EventNotificationCenter.GetInstance().Broadcast("Guide_Manager_Init2");
            SysLoginManager.GetInstance().EnterMainScene(jsonData);
        }
        else
        {
            // A full server blocks only role creation; players with an existing role already
            // entered above.
            if (SessionManager.GetInstance().GetCurrentServer().IsFull())
            {
                // The logo stays hidden while the dialog shows and is restored in ServerIsFull
                // when the dialog callback runs.
                SysLoginManager.GetInstance().HideLogoForDialog();
                BasicWidgetFactory.GetInstance().CreateInfoDlg((a) =>
                {
                    ServerIsFull();
                }, LanguageManager.GetInstance().GetText(LanguageLoginFailKey.dialog_server_full.ToString()));
                return;
            }

            SocketNetCommand netCommand = new SocketNetCommand(20003, OnCreatedSuccess, OnCreatedFail);
            netCommand.UnAddGID();
            netCommand.AddField("loginId", SessionManager.GetInstance().GetLoginId());
            netCommand.AddField("accountType", GamePlatform.GetInstance().GetAccountType() + string.Empty);
            netCommand.AddField("areaId", SessionManager.GetInstance().GetCurrentServerId());
            netCommand.AddField("icon", "0");
            netCommand.AddField("heroId", 1);
            netCommand.AddField("lang", LanguageManager.GetInstance().GetLanguage());

            SocketManager.GetInstance().Send(netCommand);

            isCreateUUidName = false;
        }
    }

    private void ServerIsFull()
    {
        SysLoginManager.GetInstance().RevertHideLogoForDialog();
        BJDebug.LogCR("--- Find Status Error: ServerIsFull");
        SysLoginManager.GetInstance().UpdateState(LoginState.Idle);
    }

    private void LoginFail(JsonValue jsonData)
    {
        // An sc of -9 also shows an account-banned tip; every failure logs and returns to Idle.
        int sc = jsonData.Get("sc").GetInt();
        if (sc == -9)
        {
            BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText(LanguageLoginFailKey.account_is_ban.ToString()));
        }
        BJDebug.LogCR("--- Find Status Error: LoginFail");
        SysLoginManager.GetInstance().UpdateState(LoginState.Idle);
    }

    private void OnCreatedSuccess(JsonValue jsonData)
    {
        SessionManager.GetInstance().SetCreateTime(GameManager.GetInstance().GetCurrentTime());
        SysLoginManager.GetInstance().EnterMainScene(jsonData);
        SendCreateRoleToServer();
    }

    private void OnCreatedFail(JsonValue jsonData)
    {
        // The role-creation code is read from the first rsp entry, while the tip text uses the
        // top-level sc, e.g. sc 5 gives the key global_error_5.
        int sc = jsonData.Get("rsp").Get(0).Get("sc").GetInt();
        if (sc == 1020) {
            isCreateUUidName = true;
        }

        BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText("global_error_" + jsonData.Get("sc").GetInt()));
        BJDebug.LogCR("--- Find Status Error: OnCreatedFail");
        SysLoginManager.GetInstance().UpdateState(LoginState.Idle);
    }

    private void SendCreateRoleToServer()
    {
        SocketNetCommand netCommand = new SocketNetCommand(453, SendCreateRoleToServerSuccess, null);
        // The role-creation report does not block the UI, skips global handling and goes over the
        // load socket; its success handler does nothing and no fail handler is given.
        netCommand.SetIsBlock(false);
        netCommand.SetDoGlobalHandle(false);
        netCommand.UnAddGID();
        netCommand.AddField("uid", SessionManager.GetInstance().GetLoginId());
        netCommand.AddField("areaId", SessionManager.GetInstance().GetLastAreaId());
        SocketManager.GetInstance().SendToLoad(netCommand);
    }

    private void SendCreateRoleToServerSuccess(JsonValue jsonData)
    {
    }
}
