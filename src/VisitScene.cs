/// <summary>
/// Another player's island, on a visit.
/// </summary>
public class VisitScene : HTScene
{
    public override void Init()
    {
        Init("VisitScene");
    }
}
