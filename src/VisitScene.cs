/// <summary>
/// Another player's island, on a visit: the game is in visit mode from the load on, until
/// GlobalConfig.LoadMainScene leaves it.
/// </summary>
public class VisitScene : HTScene
{
    public override void Init()
    {
        Init("VisitScene");
    }

    public override void OnPreLoad()
    {
        GlobalConfig.isVisitModel = true;
    }

    public override void OnPreUnLoad(HTScene nextScene)
    {
        MainScene.CloseIsland();
    }
}
