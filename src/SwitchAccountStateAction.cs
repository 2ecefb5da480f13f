/// <summary>
/// On entering, logs the state and asks the platform to switch accounts.
/// </summary>
public class SwitchAccountStateAction : StateAction
{
    public override void OnEnter()
    {
        BJDebug.LogCG("[State] SwitchAccount");
        GamePlatform.GetInstance().SwitchAccount();
    }
}
