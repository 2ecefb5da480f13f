
/// <summary>
/// Login state that obtains the server list: with servers cached and the load flag off it reuses
/// them, otherwise it sends command 300 on the load socket. A successful reply stores matching
/// notices and the area list, picks the last-login or first server, then moves to SyncBundle; no
/// usable server or a failed request leads to ServerMaintain.
/// </summary>
public class LoadServerStateAction : StateAction
{
	
	/// <summary>
	/// Only notices whose type field equals this value are stored in the session.
	/// </summary>
	private const int NOTICE_TYPE = 99;

    public override void OnEnter()
    {
        BJDebug.LogCG("[State] LoadServer");

        if (!SessionManager.GetInstance().IsShouldLoadServer() && SessionManager.GetInstance().HasServers())
        {
			// Setting the flag means a later entry into this state fetches the list from the
			// server instead of reusing it, unless the flag is cleared again.
			SessionManager.GetInstance().SetShouldLoadServer(true);
			RefreshView();
			SysLoginManager.GetInstance().UpdateState(LoginState.SyncBundle);
		} else {
			GetServerList ();
		}
        
    }

    private void GetServerList() 
    {
        SocketNetCommand netCommand = new SocketNetCommand(300, GetServerSuccess, GetServerFail);
        netCommand.UnAddGID();
        netCommand.AddField("areaId", SessionManager.GetInstance().GetLastAreaId());
        netCommand.AddField("lang", LanguageManager.GetInstance().GetLanguage());
		netCommand.AddField("versionCode", PlatformMetaData.Instance.versionCode);
		if(SessionManager.GetInstance().HasLoginId()) {
			netCommand.AddField("loginId", SessionManager.GetInstance().GetLoginId());
		}
        SocketManager.GetInstance().SendToLoad(netCommand);
    }

    private void GetServerSuccess(JsonValue jsonData)
    {
		if(!jsonData.Get("notices").IsNull()) {
			
			JsonValue tmp=jsonData.Get("notices");
			
			for(int i=0;i<tmp.GetLength();i++){
				if(tmp.Get(i).Get("type").GetInt()== NOTICE_TYPE){
					SessionManager.GetInstance().SetNotice(tmp.Get(i));
				}
			}
		}
		SessionManager.GetInstance().SetServers(jsonData.Get("areaList"));
        AreaServerInfo info = SessionManager.GetInstance().GetLastLoginServer();
        // Fallback order: last-login server, then first server, then the maintenance state when
        // neither exists.
        if (info == null)
        {
            info = SessionManager.GetInstance().GetFirstServer();
        }
        if (info == null) {
            SysLoginManager.GetInstance().UpdateState(LoginState.ServerMaintain);
            return;
        }
        SessionManager.GetInstance().SetCurrentServer(info);
		RefreshView();
        SysLoginManager.GetInstance().UpdateState(LoginState.SyncBundle);
    }

	private void RefreshView() {
		SysLoginManager.GetInstance().RefreshServerName();
	}

    private void GetServerFail(JsonValue jsonData)
    {
        SysLoginManager.GetInstance().UpdateState(LoginState.ServerMaintain);
    }
}
