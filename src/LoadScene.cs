/// <summary>
/// The log-in scene: SysLoginManager and the log-in state machine.
/// </summary>
public class LoadScene : HTScene
{
    public override void Init()
    {
        Init("LoadScene");
    }
}
