/// <summary>
/// Shows an information dialog with the logo hidden, worded for no network when the device is
/// unreachable and for server maintenance otherwise; its callback restores the logo and restarts
/// the flow from VersionCheck.
/// </summary>
public class ServerMaintainStateAction : StateAction
{
    public override void OnEnter()
    {
        BJDebug.LogCG("[State] ServerMaintain");
        SysLoginManager.GetInstance().HideLogoForDialog();
		if (UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable) {
			BasicWidgetFactory.GetInstance().CreateInfoDlg((go) =>
			                                               {
				NextState();
			}, LanguageManager.GetInstance().GetText(LanguageErrorKey.network_not_reachable.ToString()));
		} else {
			BasicWidgetFactory.GetInstance().CreateInfoDlg((go) => 
			                                               {
				NextState();
			}, LanguageManager.GetInstance().GetText(LanguageErrorKey.dialog_server_maintain.ToString()));
		}
    }

    /// <summary>
    /// Returning to VersionCheck repeats the version, server-list and later steps, giving the
    /// player a retry.
    /// </summary>
    private void NextState()
    {
        SysLoginManager.GetInstance().RevertHideLogoForDialog();
        SysLoginManager.GetInstance().UpdateState(LoginState.VersionCheck);
    }
}
