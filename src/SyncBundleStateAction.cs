/// <summary>
/// On entering, logs the state and creates the bundle load controller.
/// </summary>
public class SyncBundleStateAction : StateAction
{
    public override void OnEnter()
    {
        BJDebug.LogCG("[State] SyncBundle");
        GameBundleLoadController.Create();
    }
}
