/// <summary>
/// Sends the user back to Login when the platform reports no login; otherwise refreshes the shown
/// player name and moves to Idle.
/// </summary>
public class LoginFinishStateAction : StateAction
{
    public override void OnEnter()
    {
        BJDebug.LogCG("[State] LoginFinish");
        if (!GamePlatform.GetInstance().IsLogined())
        {
            SysLoginManager.GetInstance().UpdateState(LoginState.Login);
            return;
        }
        NextState();
    }

    private void NextState() 
    {
        SysLoginManager.GetInstance().RefreshPlayerName();
        SysLoginManager.GetInstance().UpdateState(LoginState.Idle);
    }
}
