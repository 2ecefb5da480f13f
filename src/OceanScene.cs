/// <summary>
/// The world map at sea.
/// </summary>
public class OceanScene : HTScene
{
    public override void Init()
    {
        Init("OceanScene");
    }

    /// <summary>
    /// The sea is loaded: the world map prepares the ocean (its events, the ship and the islands).
    /// </summary>
    public override void OnPostLoad(HTScene lastScene)
    {
        EventNotificationCenter.GetInstance().Broadcast(SceneEvent.OCEAN_PREPARE);
    }

    /// <summary>
    /// The world map's screens hang on the UI Root kept since the log-in, as the island's do: they go with the sea.
    /// </summary>
    public override void OnPreUnLoad(HTScene nextScene)
    {
        MainScene.CloseIsland();
    }
}
