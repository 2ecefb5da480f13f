/// <summary>
/// The player's island.
/// </summary>
public class MainScene : HTScene
{
    public override void Init()
    {
        Init("MainScene");
    }
}
