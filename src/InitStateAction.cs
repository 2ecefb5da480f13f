/// <summary>
/// On entering, logs the state and starts the login manager's animation.
/// </summary>
public class InitStateAction : StateAction
{
    public override void OnEnter()
    {
        BJDebug.LogCG("[State] Init");
        SysLoginManager.GetInstance().StartAnim();
    }
}
