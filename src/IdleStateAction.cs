/// <summary>
/// On entering, logs the state and starts waiting for a player.
/// </summary>
public class IdleStateAction : StateAction
{
    public override void OnEnter()
    {
        BJDebug.LogCG("[State] Idle");
        SysLoginManager.GetInstance().EnterWaitForPlayer();
    }
}
