/// <summary>
/// On entering, only logs the state name; no transition follows.
/// </summary>
public class LoadPlayerDataStateAction : StateAction
{
    public override void OnEnter()
    {
        BJDebug.Log("[State] LoadPlayerData");
    }
}
