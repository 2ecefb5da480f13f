/// <summary>
/// Stops at the maintenance view if the current server is under maintenance; otherwise points the
/// socket at that server's host and port, then creates the module loader.
/// </summary>
public class SyncConfigStateAction : StateAction
{
    private SocketNetCommand loadCommand_;

    public override void OnEnter()
    {
        BJDebug.LogCG("[State] SyncConfig");
        if (SessionManager.GetInstance().GetCurrentServer().IsMaintain())
        {
            SysLoginManager.GetInstance().ShowMaintain();
            return;
        }
		
        AreaServerInfo tmp = SessionManager.GetInstance().GetCurrentServer();
        SocketManager.GetInstance().SetIPAddress(tmp.Host, tmp.Port);
		
        GameModuleLoadController.Create();
    }
}
