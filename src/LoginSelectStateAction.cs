/// <summary>
/// Shows the login-select UI while this state is active, hides it on exit, and advances to Login
/// straight from entry.
/// </summary>
public class LoginSelectStateAction : StateAction
{
    public override void OnEnter()
    {
        BJDebug.LogCG("[State] LoginSelect");
        SysLoginManager.GetInstance().LoginSelectActive(true);
        SysLoginManager.GetInstance().UpdateState(LoginState.Login);
    }

    public override void OnExit() 
    {
        SysLoginManager.GetInstance().LoginSelectActive(false);
    }
}
