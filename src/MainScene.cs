using UnityEngine;

/// <summary>
/// The player's island.
/// </summary>
public class MainScene : HTScene
{
    public override void Init()
    {
        Init("MainScene");
    }

    public override void OnPreUnLoad(HTScene nextScene)
    {
        CloseIsland();
    }

    /// <summary>
    /// The island's screens, and the clouds and loading bar of the way out, hang on the UI Root
    /// kept since the log-in: they go with the island (the player's or one visited).
    /// </summary>
    public static void CloseIsland()
    {
        if (!UIManager.HasInstance())
        {
            return;
        }
        UIManager.GetInstance().CloseAllUI(0);
        if (Base.CloudAnimationController.Instance != null)
        {
            Object.Destroy(Base.CloudAnimationController.Instance.gameObject);
        }
        if (LoadProgressController.GetInstance() != null)
        {
            Object.Destroy(LoadProgressController.GetInstance().gameObject);
        }
    }
}
