/*
 * Boots the game once: it starts the platform, tweening, logging and language, clears saved
 * configs when the stored config version differs from configVersion, keeps this object across
 * scenes, then runs a coroutine. The coroutine polls every 0.1 s until the SDK is ready, loads the
 * load scene asynchronously, and polls until that is done. It then starts the servers and runs the
 * post-unload and post-load hooks before marking loading finished.
 */
using UnityEngine;
using System.Collections;

public class SystemStartup : MonoBehaviour {
	
	public const int configVersion = 35;
	private const int NOTICE_TYPE = 99;

	private float stayTime_;
	private AsyncOperation loadValue_;
	private HTScene curScene_;
	private HTScene nextScene_;
	
	// Use this for initialization
	void Start () {
        GamePlatform.GetInstance().Init();
		
		Holoville.HOTween.HOTween.Init(true);
		
		BJDebug.EnableDebug = PlatformMetaData.Instance.isEnableLog;
		
		BJDebug.LogCR("load common finish ");

		// Raising configVersion makes each client drop its saved configs on the next launch.
		if (SessionManager.GetInstance().GetConfigVersion() != configVersion)
		{
			SessionManager.GetInstance().SetConfigVersion(configVersion);
			SessionManager.GetInstance().Save();
			BJUtility.RemoveConfigs();
		}

        LanguageManager.GetInstance().FetchLanguage();
        LanguageManager.GetInstance().Init();
		
		DontDestroyOnLoad(gameObject);
		
		GamePlatform.GetInstance().EnableLockScreen(false);
		
		StartCoroutine(StartUpImpl());
	}
	
	private IEnumerator StartUpImpl(){
   		while (!GamePlatform.GetInstance().IsInitSDK()) {            
            yield return new WaitForSeconds(0.1f);
        }
        EnterLoadScene();
        while (loadValue_ == null || !loadValue_.isDone) {
            yield return new WaitForSeconds(0.1f);
        }

        ServerManager.Instance.InitServer();

        curScene_.OnPostUnLoad();
        nextScene_.OnPostLoad(curScene_);
        HTSceneManager.GetInstance().LoadFinished();
	}

    private void EnterLoadScene() {
        // 加载LoadScene
        nextScene_ = new LoadScene();
        nextScene_.Init();
        HTSceneManager.GetInstance().SetWaitScene(nextScene_);
        // Hooks run in order: current OnPreUnLoad and next OnPreLoad here, then current
        // OnPostUnLoad and next OnPostLoad once loading is done.
        loadValue_ = Application.LoadLevelAsync(nextScene_.GetName());

        curScene_ = HTSceneManager.GetInstance().GetCurrentScene();
        curScene_.OnPreUnLoad(nextScene_);
        nextScene_.OnPreLoad();
    }
    
    private void SetSystemQuality(){
		Application.targetFrameRate = 30;
	}
}
