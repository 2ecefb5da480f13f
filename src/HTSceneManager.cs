using UnityEngine;
using System.Collections;

/// <summary>
/// Keeps the current scene and the one being loaded. The first scene, loaded by the engine, has no
/// HTScene subclass and starts as the current scene; a load moves the waiting scene to current in
/// LoadFinished.
/// </summary>
public class HTSceneManager
{
    public string sceneMain = "MainScene";
    public string sceneVisit = "VisitScene";

    private static HTSceneManager instance_ = null;

    private HTScene currentScene_ = new HTScene();
    private HTScene waitScene_ = null;

    public static HTSceneManager GetInstance()
    {
        if (instance_ == null)
        {
            instance_ = new HTSceneManager();
        }
        return instance_;
    }

    public HTScene GetCurrentScene()
    {
        return currentScene_;
    }

    /// <summary>
    /// Marks a scene as loading; the current scene stays until LoadFinished.
    /// </summary>
    public void SetWaitScene(HTScene scene)
    {
        waitScene_ = scene;
    }

    public bool IsLoadingScene()
    {
        return waitScene_ != null;
    }

    public bool IsScene(string name)
    {
        return currentScene_.GetName() == name;
    }

    public void LoadFinished()
    {
        if (waitScene_ != null)
        {
            currentScene_ = waitScene_;
            waitScene_ = null;
        }
        EventNotificationCenter.GetInstance().Broadcast(SceneEvent.START_NEW_SCENE1);
    }

    /// <summary>
    /// Loads the scene asynchronously, with the same hook order as SystemStartup's first load. The
    /// coroutine runs on AssetBundleLoad, which lives across scene loads.
    /// </summary>
    public void LoadScene(HTScene scene)
    {
        AssetBundleLoad.Instance.StartCoroutine(LoadSceneImpl(scene));
    }

    private IEnumerator LoadSceneImpl(HTScene scene)
    {
        HTScene lastScene = currentScene_;
        SetWaitScene(scene);
        AsyncOperation loadValue = AssetBundleLoad.Instance.LoadLevelAsync(scene.GetName());
        lastScene.OnPreUnLoad(scene);
        scene.OnPreLoad();
        while (!loadValue.isDone)
        {
            yield return 0;
        }
        lastScene.OnPostUnLoad();
        scene.OnPostLoad(lastScene);
        LoadFinished();
    }

    /// <summary>
    /// Back to the log-in scene; the saved session is kept, so the log-in resumes with it.
    /// </summary>
    public void Logout()
    {
        // The log-in scene brings its own UI Root: the one kept since the last log-in goes, with
        // the screens on it.
        Object.DestroyImmediate(UIManager.GetInstance().gameObject);
        HTScene loadScene = new LoadScene();
        loadScene.Init();
        LoadScene(loadScene);
    }
}
