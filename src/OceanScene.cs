/// <summary>
/// The world map at sea.
/// </summary>
public class OceanScene : HTScene
{
    public override void Init()
    {
        Init("OceanScene");
    }
}
