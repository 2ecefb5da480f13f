/*
 * Drives the login screen. It owns a table of state actions, switches between them, and provides
 * the UI operations that those actions and the login panels call back into. Awake sets the static
 * instance and localizes labels. Start rescales the object to the UI root, builds the state table
 * and enters LoginState.Init; later steps move through UpdateState. Coroutines meanwhile loop the
 * logo animation and rotate help hints. When login completes, LoginFinish either plays an exit
 * animation for the guide or clears the instance and destroys the object.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class SysLoginManager : MonoBehaviour
{

    #region UI

    public UILabel userAccountLabel;
    public UILabel currentServerText;
    public LanguageBasicTextPair severSleBtnText;
    public LanguageBasicTextPair switchNameText;
    public LanguageBasicTextPair threeLoginBtnText;
    public LanguageBasicTextPair normalLoginBtnText;
    public LanguageBasicTextPair quickLoginBtnText;

    public LanguageBasicTextPair startGameBtnText;

    public UILabel progressTxt;
    public UILabel progressPercentage;
    public UISlider progress;
    public UILabel helperText;

    public GameObject loadObj;
    public GameObject InfoObj;

    public GameObject loadinglogo;

    public UITexture Background;

    public GameObject GuideBg;

    public UIButton GuideColider;

    public Animation logoAnim;

    public UIPanel effectPanel;
    #endregion


    #region Version

    public UILabel versionLabel;
    #endregion

    private LoginState currentState_;
    /// <summary>
    /// Receives OnExit before the next state's action receives OnEnter.
    /// </summary>
    private StateAction currentStateAction_;

    /// <summary>
    /// Filled in Init. UpdateState indexes it directly, so calling UpdateState before Start has run
    /// throws KeyNotFoundException.
    /// </summary>
    private Dictionary<LoginState, StateAction> stateActions_ = new Dictionary<LoginState, StateAction>();

    private static SysLoginManager instance_;

    /// <summary>
    /// Static, so the UI Root scale is looked up once and reused by later instances. Vector3.zero
    /// marks it as not yet read.
    /// </summary>
    private static Vector3 uiRootScale = Vector3.zero;
    public static SysLoginManager GetInstance()
    {
        return instance_;
    }

    public void Awake()
    {
        // A second instance only logs an error; the newer one replaces the static reference.
        if (instance_)
        {
            BJDebug.LogError("Constructor twice!!!");
        }

        instance_ = this;

        // Keeps the login screen alive across scene loads until _LoginFinish destroys it.
        DontDestroyOnLoad(transform);

        InfoObj.SetActive(false);
        loadObj.SetActive(false);

        severSleBtnText.Refresh();
        switchNameText.Refresh();
        threeLoginBtnText.Refresh();
        normalLoginBtnText.Refresh();
        quickLoginBtnText.Refresh();

        startGameBtnText.Refresh();

        versionLabel.text = LanguageManager.GetInstance().GetText("version") + PlatformMetaData.Instance.version;

        EventDelegate.Add(GuideColider.onClick, _LoadFinish);

        RefreshServerName();

        // add effect material renderer back
        Renderer[] renders = effectPanel.GetComponentsInChildren<Renderer>(true);
        foreach (Renderer item in renders)
        {
            // Shifts each renderer's sortingOrder by the owning UIPanel's order, including
            // inactive renderers because of the true flag. Example: a renderer at 2 under a panel
            // at 10 ends at 12.
            item.sortingOrder += transform.GetComponent<UIPanel>().sortingOrder;
        }
    }

    public void Start()
    {

        if (uiRootScale == Vector3.zero)
        {
            uiRootScale = GameObject.Find("UI Root").transform.localScale;
        }
        // mult makes this object's x scale equal the UI Root's. Example: a root at 0.0025 and an
        // own scale of 0.005 give mult 0.5. The logo's scale is divided by the same factor
        // afterwards to offset the multiplication.
        float mult = uiRootScale.x / transform.localScale.x;
        transform.localScale *= mult;
        loadinglogo.GetComponent<ViewAnchor>().SetPosition();
        loadinglogo.transform.localScale /=  mult;

        Init();

        StartHelperHit();

        StartCoroutine(_LogoAnimCtrl());

        AudioSourceManager.Instance.PlayMusic("music_denglu_01.mp3");
    }

    public void StartAnim()
    {
        StartCoroutine(_StartAnim());
    }

    /*LOGO动画*/
    IEnumerator _LogoAnimCtrl()
    {
        yield return new WaitForSeconds(0.2f);

        // Blends the entry clip in at weight 0.9 and idle at 0.1, faded over 0.2 s. After 4 s
        // every clip is switched to play once, so isPlaying turns false at the end of each play
        // and the loop below can choose the next clip.
        logoAnim.Blend("chuchang", 0.9f);
        logoAnim.Blend("idle", 0.1f, 0.2f);

        yield return new WaitForSeconds(4f);
        logoAnim.wrapMode = WrapMode.Once;
        logoAnim.GetClip("idle").wrapMode = WrapMode.Once;
        logoAnim.CrossFade("idle");
        // Int Range excludes its max, so this yields 3 or 4, and the later reset yields 4 or 5.
        // Each finished clip decrements the counter. Example: starting at 3, idle plays three
        // times (3→2→1→0), then tiaoyue plays and the counter resets to 4 or 5 and is decremented,
        // giving three or four idles before the next tiaoyue.
        int tiaoyueIndex = UnityEngine.Random.Range(3, 5);
        while (true)
        {

            while (logoAnim.isPlaying)
            {
                // Waits one frame at a time until the current clip ends. The outer loop never
                // exits, so the coroutine runs until this object is destroyed.
                yield return 0;
            }
            if (tiaoyueIndex <= 0)
            {
                logoAnim.Play("tiaoyue");
                tiaoyueIndex = UnityEngine.Random.Range(4, 6);
            }
            else
            {
                logoAnim.Play("idle");
            }
            tiaoyueIndex--;
        }
    }


    /// <summary>
    /// Exit animation used when the first guide is pending. It slides the loading widgets down 1000
    /// and the logo up 2000 over 0.4 s, and fades the background in 0.3 s, calling LoginEnd when
    /// the fade completes. After 2 s it calls HideLogoForDialog.
    /// </summary>
    IEnumerator _LogoAnimCtrlBack()
    {
        versionLabel.gameObject.SetActive(false);
        GuideBg.SetActive(true);
        HOTween.To(loadObj.transform, 0.4f, new TweenParms().Prop("localPosition", loadObj.transform.localPosition + new Vector3(0, -1000, 0)).Ease(EaseType.EaseInOutSine));
        HOTween.To(loadinglogo.transform, 0.4f, new TweenParms().Prop("localPosition", loadinglogo.transform.localPosition + new Vector3(0, 2000, 0)).Ease(EaseType.EaseInOutSine));
        HOTween.To(Background, 0.3f, new TweenParms().Prop("alpha", 0).OnComplete(LoginEnd));
        yield return new WaitForSeconds(2f);
        HideLogoForDialog();
    }

    IEnumerator _StartAnim()
    {
        // Keeps the logo on the SceneTop layer for 0.5 s, returns it to Loading, then starts the
        // version check.
        NGUITools.SetLayer(loadinglogo, LayerMask.NameToLayer("SceneTop"));

        yield return new WaitForSeconds(0.5f);
        NGUITools.SetLayer(loadinglogo, LayerMask.NameToLayer("Loading"));

        GetInstance().UpdateState(LoginState.VersionCheck);
    }

    private List<string> helperList;
    /*Helper*/
    private void StartHelperHit()
    {
        if (helperList == null)
        {
            // Loaded once and cached; each later restart reuses the list.
            helperList = LanguageManager.GetInstance().GetTextListByHead("help_hit_");
        }

        StartCoroutine(_StartHelperHit());
    }

    /// <summary>
    /// Picks a random hint; int Range excludes Count, so any index from 0 to Count-1 can be chosen.
    /// With no hints the label is cleared. After 15 s StartHelperHit launches a fresh coroutine, so
    /// a single rotation chain keeps running.
    /// </summary>
    IEnumerator _StartHelperHit()
    {
        if (helperList.Count > 0)
        {
            helperText.text = helperList[UnityEngine.Random.Range(0, helperList.Count)];
        }
        else
        {
            helperText.text = string.Empty;
        }

        yield return new WaitForSeconds(15);

        StartHelperHit();
    }


    private void Init()
    {
        stateActions_[LoginState.Init] = new InitStateAction();
        stateActions_[LoginState.VersionCheck] = new VersionCheckStateAction();
        stateActions_[LoginState.LoadServer] = new LoadServerStateAction();
        stateActions_[LoginState.ServerMaintain] = new ServerMaintainStateAction();
        stateActions_[LoginState.SyncBundle] = new SyncBundleStateAction();
        stateActions_[LoginState.LoginSelect] = new LoginSelectStateAction();
        stateActions_[LoginState.Login] = new LoginStateAction();

        stateActions_[LoginState.LoginFinish] = new LoginFinishStateAction();
        stateActions_[LoginState.Idle] = new IdleStateAction();
        stateActions_[LoginState.SwitchAccount] = new SwitchAccountStateAction();

        stateActions_[LoginState.SyncConfig] = new SyncConfigStateAction();

        stateActions_[LoginState.PlayerLogin] = new PlayerLoginStateAction();

        UpdateState(LoginState.Init);
    }

    /// <summary>
    /// On the first call there is no previous action to exit.
    /// </summary>
    public void UpdateState(LoginState state)
    {
        if (currentStateAction_ != null)
        {
            currentStateAction_.OnExit();
        }

        currentState_ = state;
        currentStateAction_ = stateActions_[currentState_];

        currentStateAction_.OnEnter();
    }

    // 等待玩家名
    public void EnterWaitForPlayer()
    {
        ShowLoginInfo(true);

        // Without server selection there is nothing to wait for, so the flow moves straight to
        // SyncConfig. Otherwise the state is left unchanged here.
        if (!PlatformMetaData.Instance.SelectServer)
        {
            UpdateState(LoginState.SyncConfig);
        }
    }

    public void ShowMaintain()
    {
        ShowLoginInfo(false);
        // Closing the maintenance dialog sends the flow back to LoadServer.
        BasicWidgetFactory.GetInstance().CreateInfoDlg(go =>
        {
            UpdateState(LoginState.LoadServer);
        }
                                                       , LanguageTool.GetText("server_is_maintain")
                                                      );
    }
    public void OnStartGame()
    {
        // Ignored unless the machine is in Idle, so clicks during other states do nothing.
        if (!IsIdleState())
        {
            return;
        }
        if (SessionManager.GetInstance().GetCurrentServer().IsMaintain())
        {
            ShowMaintain();
            return;
        }
        EnableProgress(true);
        // Records the current server as the last area and saves it before config sync begins.
        SessionManager.GetInstance().SetLastAreaId(SessionManager.GetInstance().GetCurrentServerId());
        SessionManager.GetInstance().Save();
        UpdateState(LoginState.SyncConfig);
    }

    public void EnterMainScene(JsonValue jsonData)
    {
        StartCoroutine(EnterMainSceneCallback(jsonData));
    }


    IEnumerator EnterMainSceneCallback(JsonValue jsonData)
    {
        // Sets the token, waits one frame and saves the session. It then broadcasts the basic-info
        // request, the "gameProfile" part of the same response and the guide init, and only then
        // loads MainScene.
        PlayerInfo.GetInstance().SetToken(jsonData.Get("token").GetString());

        yield return 0;

        SessionManager.GetInstance().Save();

        EventNotificationCenter.GetInstance().Broadcast<int>("FETCH_PLAYER_INFO_int", (int)FetchPlayerInfoParam.type.getBasicInfo);
        EventNotificationCenter.GetInstance().Broadcast<JsonValue>("fetch_player_info", jsonData.Get("gameProfile"));
        EventNotificationCenter.GetInstance().Broadcast("Guide_Manager_Init2");
        MainScene mainScene = new MainScene();
        mainScene.Init();
        HTSceneManager.GetInstance().LoadScene(mainScene);
    }

    /// <summary>
    /// Stores the response's uid as both login id and login name for a quick account, saves, and
    /// advances to LoginFinish.
    /// </summary>
    private void QuickLoginSeccuss(JsonValue jsonData)
    {
        SessionManager.GetInstance().SetAccountType((int)AccountType.quick);
        SessionManager.GetInstance().SetLoginId(jsonData.Get("uid").GetString());
        SessionManager.GetInstance().SetLoginName(jsonData.Get("uid").GetString());
        SessionManager.GetInstance().SetUserAccount(jsonData);
        SessionManager.GetInstance().Save();

        UpdateState(LoginState.LoginFinish);
    }

    public void OnLogin()
    {
        ShowLoginInfo(false);
        UserLoginController.Create();
    }

    public void OnSelectServer()
    {
        if (!IsIdleState())
        {
            return;
        }

        ServerSelectController.Create();
    }

    public void RefreshVersion(string verison)
    {

    }
    public void RefreshPlayerName()
    {
        string playerName = SessionManager.GetInstance().GetLoginName();
        userAccountLabel.text = playerName;
    }
    public void RefreshServerName()
    {
        currentServerText.text = SessionManager.GetInstance().GetCurrentServerName();
    }
    public bool IsIdleState()
    {
        return currentState_ == LoginState.Idle;
    }

    public void _LoadFinish()
    {
        StartCoroutine(_LoginFinish());
    }

    public void LoginFinish()
    {
        // Plays the exit animation only when guide 0 is unfinished and a guide is active;
        // otherwise the screen is torn down at once.
        if (Base.GuideManager.Instance.IsGuideEnd(0) == false && GuideController.Instance.isGuide == true)
        {
            StartCoroutine(_LogoAnimCtrlBack());
        }
        else
        {
            _LoadFinish();
        }
    }

    public void LoginEnd()
    {
        Base.GuideManager.Instance.loadfinish = true;
    }

    IEnumerator _LoginFinish()
    {
        // The static reference is cleared first, so GetInstance returns null during the frame
        // before destruction. UserLoginController.OnDestroy checks for that null.
        instance_ = null;

        yield return 0;

        Destroy(gameObject);
    }
    /// <summary>
    /// Last visibility set by ShowLoginInfo, restored by RevertHideLogoForDialog after a dialog has
    /// hidden the logo.
    /// </summary>
    bool lastShowLogo_ = true;
    public void HideLogoForDialog()
    {
        ShowLogo(false);
    }
    public void RevertHideLogoForDialog()
    {
        ShowLogo(lastShowLogo_);
    }
    public void ShowLogo(bool isShow)
    {
        // isShow true puts the logo on the Loading layer and false puts it on SceneTop;
        // HideLogoForDialog and _StartAnim use the same two layers.
        if (isShow)
        {
            NGUITools.SetLayer(loadinglogo, LayerMask.NameToLayer("Loading"));
        }
        else
        {
            NGUITools.SetLayer(loadinglogo, LayerMask.NameToLayer("SceneTop"));
        }
    }

    public void ShowLoginInfo(bool isShow)
    {
        lastShowLogo_ = isShow;
        ShowLogo(isShow);
        // With a third-party SDK outside debug mode, the info panel stays hidden whatever isShow
        // is. The progress area is hidden in both cases.
        if (!PlatformMetaData.Instance.isDebugMode && PlatformMetaData.Instance.IsThirdSdk)
        {
            InfoObj.SetActive(false);
        }
        else
        {
            InfoObj.SetActive(isShow);
        }
        loadObj.SetActive(false);
    }

    public void SetProgressValue(string txt, float sliderValue)
    {
        EnableProgress(true);

        progressTxt.text = txt;
        // The percentage is rounded and capped at 100 while the slider gets the raw value.
        // Example: 0.456 shows 46%, and 1.2 shows 100%.
        progressPercentage.text = string.Format("{0}%", Mathf.Min(100, Mathf.RoundToInt(sliderValue * 100)));
        progress.value = sliderValue;
    }

    public void EnableProgress(bool isShowSlider)
    {
        // The info panel and the progress area are shown alternately, except in third-SDK
        // non-debug builds, where the info panel stays hidden.
        if (!PlatformMetaData.Instance.isDebugMode && PlatformMetaData.Instance.IsThirdSdk)
        {
            InfoObj.SetActive(false);
        }
        else
        {
            InfoObj.SetActive(!isShowSlider);
        }
        loadObj.SetActive(isShowSlider);
    }

    //UI 弹登录框
    public void LoginSelectActive(bool active)
    {
        // ShowLoginInfo sets and remembers logo visibility, but its InfoObj setting is overwritten
        // below. Outside third-SDK non-debug builds, InfoObj ends as the opposite of active, and
        // loadObj stays hidden.
        ShowLoginInfo(active);
        if (!PlatformMetaData.Instance.isDebugMode && PlatformMetaData.Instance.IsThirdSdk)
        {
            InfoObj.SetActive(false);
        }
        else
        {
            InfoObj.SetActive(!active);
        }
    }
}
