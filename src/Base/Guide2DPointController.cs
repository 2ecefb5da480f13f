/*
 * Builds and runs a 2D tutorial overlay that points at one UI element, shows NPC dialog, and
 * advances the current guide task's arriveStep when the player interacts. Create makes the prefab
 * under GuidePanelController, stores the controller in guide2DPoint and calls Init. For UI steps,
 * Init starts Start2DGuide, which polls for the target panel, moves the target object under
 * mRoundWrapper and hooks a click, drag or press listener on it. The listeners lead into
 * OnTriggerEnd and onTrigger, which put the target back under its saved parent, bump arriveStep,
 * destroy the overlay and may ask for the next guide. End2DGuide is the shared exit used by the
 * waiting loops; navPoint, parentTemp, mStepData and the coroutine handles are the state these
 * paths share.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
///  2D 新手引导脚本
/// </summary>
namespace Base
{
    /// <summary>
    /// At most one instance is live at a time, reachable through
    /// GuidePanelController.Instance.guide2DPoint; every exit path clears that slot before or while
    /// destroying the overlay.
    /// </summary>
    public class Guide2DPointController : LMonoBehaviour
    {
        //预制体路径
        private const string GUI_PATH = "Guide2DPoint";

        /// <summary>
        /// Literal values compared against mStepData.npcside and mStepData.type.
        /// </summary>
        string Left = "left";
        string Right = "right";
        string Circle = "circle";
        string Rect = "rect";

        /// <summary>
        /// mRound holds the pointer children named "Point" plus a side; SetPointSide enables one of
        /// them.
        /// </summary>
        GameObject mRound;
        /// <summary>
        /// The guided target is reparented under this wrapper so it shows inside the overlay at the
        /// target's world position.
        /// </summary>
        GameObject mRoundWrapper;
        /// <summary>
        /// The anchor is placed in the target's original parent at the target's position and is
        /// linked to mRoundWrapper through Follow2DTarget; OnDestroy removes it separately because
        /// it is not under this overlay.
        /// </summary>
        GameObject mAnchor;
        /// <summary>
        /// Toggled by ShowColider, HideColider and Hide2DGuide.
        /// </summary>
        GameObject mPointColider;
        GameObject mContent;
        GameObject mCircle;
        GameObject NPCLeft;
        UILabel NPCLeftDialogContent;
        GameObject NPCLeftModel;
        GameObject NPCRight;
        UILabel NPCRightDialogContent;
        GameObject NPCRightModel;

        GameObject mRect;

        /// <summary>
        /// Names of the NPC prefabs already loaded on each side; SetNPC returns early when the
        /// requested name matches, so the same model is not rebuilt on every step.
        /// </summary>
        string leftNpcName = null;
        string rightNpcName = null;

        GuideStepData mStepData;
        /// <summary>
        /// Looked up from stepData.targetId in Init; stays null for rect-only steps, and many later
        /// branches test for that.
        /// </summary>
        GuideNavPoint navPoint;
        UIScrollView view;
        /// <summary>
        /// Handle of Start2DGuide, kept so onTrigger can stop it before the overlay is destroyed.
        /// </summary>
        Coroutine cor;
        int configId;
        UnityEngine.BoxCollider[] colliderList;
        /// <summary>
        /// Restored as the target's parent when the guide ends normally. When it is null but
        /// navPoint is set, OnTriggerEnd destroys the target instead of reparenting it.
        /// </summary>
        Transform parentTemp; //存储需要执行引导的目标 父节点
        /// <summary>
        /// Panel root found by name in Start2DGuide; TryNextGuide parents build-produce targets
        /// back to it.
        /// </summary>
        GameObject panelObj;

        #region LMonoBehaviuor Functions
        /// <summary>
        /// Resolves every child control by its name in the prefab, then hides the optional parts so
        /// Init only shows what the step asks for.
        /// </summary>
        public Guide2DPointController(LSharpBehavior behavior) : base(behavior)
        {
            mRound = behavior.GetCtrl("Round");
            mCircle = behavior.GetCtrl("Circle");
            mRect = behavior.GetCtrl("Rect");

            mPointColider = behavior.GetCtrl("PointCollider");
            mRoundWrapper = behavior.GetCtrl("RoundWrapper");
            mAnchor = behavior.GetCtrl("Guide2DAnchor");
            mContent = behavior.GetCtrl("Content");
            NPCLeft = behavior.GetCtrl("NPCLeft");
            NPCLeftDialogContent = behavior.GetLabel("NPCLeftDialogContent");
            NPCLeftModel = behavior.GetCtrl("LeftModel");
            NPCRight = behavior.GetCtrl("NPCRight");
            NPCRightDialogContent = behavior.GetLabel("NPCRightDialogContent");
            NPCRightModel = behavior.GetCtrl("RightModel");

            // A click on the rectangle goes to the parameterless onTrigger, so a rect step
            // finishes through the same OnTriggerEnd path as a clicked target.
            EventDelegate.Add(this.mRect.GetComponent<UIButton>().onClick, onTrigger);
            InitStatus();
        }

        /// <summary>
        /// mCircle is not reset here; SetPointSide sets its state from activeCircle.
        /// </summary>
        public void InitStatus()
        {
            this.mRound.SetActive(false);
            this.mRect.SetActive(false);
            this.NPCLeft.SetActive(false);
            NPCLeftDialogContent.gameObject.SetActive(false);
            this.NPCRight.SetActive(false);
            NPCRightDialogContent.gameObject.SetActive(false);
        }
        

        #endregion
        /// <summary>
        /// 引导入口
        /// </summary>
        /// <param name="stepData"></param>
        public static void Create(GuideStepData stepData)
        {
            if (GuidePanelController.Instance.guide2DPoint != null)
            {
                return;
            }
            // Only one overlay exists at a time; while GuidePanelController still holds one,
            // further calls are ignored until End2DGuide, onTrigger or a missing nav point clears
            // the slot.
            var obj = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
            // Changing the parent keeps the world transform, so the local scale is reset to one
            // afterwards.
            obj.transform.parent = GuidePanelController.Instance.transform;
            obj.transform.localScale = Vector3.one;
            Guide2DPointController controller = BaseBehavior.GetControllerObj<Guide2DPointController>(obj);
            // Stored before Init runs, because the early exits in Init clear the slot again
            // through End2DGuide or directly.
            GuidePanelController.Instance.guide2DPoint = controller;
            controller.Init(stepData);

        }
        /// <summary>
        /// 对话引导参数初始化
        /// </summary>
        /// <param name="stepData"></param>
        public void Init(GuideStepData stepData)
        {
            // Centres the overlay inside the guide panel.
            gameObject.transform.localPosition = Vector3.zero;
            mStepData = stepData;
            // A loop task whose loop check already passes is finished at once: the end is sent
            // with false and the overlay is torn down before anything is shown.
            if (GuideManager.Instance.TaskDataNow.type == GuideController.TaskType.G_Loop && GuideManager.Instance.LoopStatusCheck())
            {
                GuideManager.Instance.SendGuideEnd(false);
                End2DGuide();
                return;
            }
            // Main UI colliders are turned off while the overlay is up; Start2DGuide turns them
            // off again while it waits for an inactive target.
            if(null != MainUIController.Instance)
                MainUIController.Instance.ToggleCollider(false);
            // Panel guide types open their panel first, so Start2DGuide can later find it by name.
            if (GuideController.IsCallPanelGuide(GuideManager.Instance.TaskDataNow.type))
            {
                GuideManager.Instance.OpenPanel(GuideManager.Instance.TaskDataNow);
            }
            //NPC
            if (!string.IsNullOrEmpty(mStepData.npcside))
            {
                // "left" shows NPCLeft and "right" shows NPCRight; each side's model and text are
                // then filled by SetNPC and SetContent.
                NPCLeft.SetActive(mStepData.npcside == Left);
                NPCRight.SetActive(mStepData.npcside == Right);

                SetNPC(mStepData.npcside);
                SetContent(mStepData.npcside, mStepData.content);
            }
            if (mStepData.stepType == GuideController.StepType.UIGuide)
            {
                navPoint = GuideManager.Instance.GetNavPoint(stepData.targetId);

                // A rect step may have no nav point; it still reaches Start2DGuide, which only
                // draws the rectangle. Any other step type without one destroys the overlay here.
                if (navPoint == null && mStepData.type != Rect)
                {
                    BJDebug.LogCR("NavPoint ID : " + stepData.targetId + " is NULL.");
                    // The slot is cleared so that a later Create can build the next overlay.
                    GuidePanelController.Instance.guide2DPoint = null;
                    GameObject.DestroyImmediate(gameObject);
                    return;
                }
                // The coroutine first yields before touching the scene, so the panel opened above
                // has time to appear.
                cor = this.StartCoroutine(Start2DGuide());

            }
            
            //3D 建筑引导
            if (HTSceneManager.GetInstance().IsScene(HTSceneManager.GetInstance().sceneMain) && !HTSceneManager.GetInstance().IsLoadingScene()) 
            {
                // Building highlights are updated only in the main scene and only when no scene
                // load is in progress.
                Check3DStatus();
            }
        }

        /// <summary>
        /// Polls every 0.1 s (0.6 s for crossguide) until the panel named by navPoint.Panel is
        /// found. When it is found and the target exists, the overlay is set up once and the outer
        /// loop ends. When the panel is missing, the condition type decides how arriveStep is
        /// changed, and the overlay is ended.
        /// </summary>
        System.Collections.IEnumerator Start2DGuide()
        {
            if (navPoint == null)
            {
                // A rect step without a nav point shows only its rectangle, which its click ends.
                SetRect(mStepData.pos, mStepData.size);
                GuidePanelController.Instance.ShowBG();
                ShowColider();
                yield break;
            }
            while (true)
            {
                yield return new WaitForSeconds(0.1f);

                if (GuideManager.Instance.TaskDataNow.conditionType == "crossguide")
                {
                    yield return new WaitForSeconds(.5f);
                }
                // GameObject.Find only returns active objects, so a panel that exists but is
                // hidden counts as missing.
                panelObj = GameObject.Find(navPoint.Panel);
                if (panelObj != null)
                {
                    // Fetch is given the found panel, and navPoint.Obj is read right after it to
                    // see whether the target was resolved.
                    navPoint.Fetch(panelObj);
                    if (navPoint.Obj != null)
                    {
                        // Build points get one extra second before setup.
                        if (navPoint.PointType == (int)GuideNavPoint.PointNavType.Point_build)
                        {
                            yield return new WaitForSeconds(1f);
                        }
                        //BUILD 状态检查
                        if (navPoint.PointType == (int)GuideNavPoint.PointNavType.Point_normal)
                        {
                            // While a normal target is inactive, the mask and pointer collider
                            // stay hidden each frame. If MultiTouch has no Reg selected,
                            // arriveStep goes back to 0 and the overlay ends.
                            while (!navPoint.Obj.activeSelf)
                            {
                                GuidePanelController.Instance.HideBG();
                                GuidePanelController.Instance.Switch3DBuildStatus(null, false);
                                MainUIController.Instance.ToggleCollider(false);
                                HideColider();
                                if (MultiTouch.Instance.Reg == null)
                                {
                                    GuideManager.Instance.TaskDataNow.arriveStep = 0;
                                    End2DGuide();
                                    yield break;
                                }
                                yield return null;
                            }
                        }
                        
                        //镜头移动至建筑
                        if (GuideManager.Instance.TaskDataNow.conditionType == "build" || GuideManager.Instance.TaskDataNow.conditionType == "rebuild")
                        {
                            // Build and rebuild conditions centre the camera on the selected
                            // building, if any.
                            if (MultiTouch.Instance.Reg != null)
                            {
                                MultiTouch.Instance.cameraMove.StopCameraMove();
    						 	MultiTouch.Instance.cameraMove.MoveCameraToMiddle(MultiTouch.Instance.Reg.transform);
                            }
                        }
                        // Offsets are added to the current local positions; this runs once per
                        // overlay because the outer loop breaks after setup. For example, an
                        // Offset of (10, 0, 0) moves a pointer at (0, 0, 0) to (10, 0, 0).
                        mRound.transform.localPosition += mStepData.Offset;
                        mCircle.transform.localPosition += mStepData.Offset;
                        mContent.transform.localPosition += mStepData.Offset;
                        mRound.SetActive(true);
                        // SetRect hides mRound again, so a rect step shows the rectangle in place
                        // of the round pointer.
                        if (mStepData.type == Rect)
                        {
                            SetRect(mStepData.pos, mStepData.size);
                        }
                        GuidePanelController.Instance.ShowBG();
                        ShowColider();
                        // The wrapper is moved onto the target before the target is reparented
                        // into it.
                        mRoundWrapper.transform.position = navPoint.Obj.transform.position;

                        // The original parent is saved first; every later restore and the
                        // mainTaskGuide grid refresh depend on it.
                        parentTemp = navPoint.Obj.transform.parent;
                        mAnchor.transform.parent = parentTemp;
                        mAnchor.transform.position = navPoint.Obj.transform.position;
                        // Components are stripped before the move so the target's offset and
                        // drag-scroll behaviour do not act while it sits inside the overlay.
                        CleanObj();
                        Follow2DTarget.Add(mAnchor.transform, mRoundWrapper);
                        // NGUI widgets cache their panel, so MarkParentAsChanged is needed after
                        // the move for the target to render under the overlay's panel.
                        navPoint.Obj.transform.parent = mRoundWrapper.transform;
                        NGUITools.MarkParentAsChanged(navPoint.Obj);

                        navPoint.Obj.transform.localScale = Vector3.one;

                        // SetPointSide reads the target's UISprite name for the pointer icon, so
                        // it must run after navPoint.Obj is resolved.
                        SetPointSide(mStepData.side);
                        SetContentType(mStepData.contenttype, mStepData.content);
                        navPoint.Obj.transform.localPosition = Vector3.zero;
                        // CleanObj guarantees a BoxCollider exists; enabling it lets the listener
                        // added next receive input.
                        navPoint.Obj.GetComponent<BoxCollider>().enabled = true;
                        AddListener();

                        // For closepanel the mask and pointer collider stay hidden every frame
                        // while the target stays hooked. The overlay ends if the target or its
                        // saved parent is destroyed.
                        while (GuideManager.Instance.TaskDataNow.conditionType == "closepanel")
                        {
                            //hideColider
                            GuidePanelController.Instance.HideBG(); 
                            HideColider();
                            if(navPoint.Obj==null||parentTemp==null)
                            {
                                End2DGuide();
                                break;
                            }
                            yield return null;
                        }



                        // These conditions keep watching the target each frame until one of the
                        // two exits below ends the overlay.
                        while (GuideManager.Instance.TaskDataNow.conditionType == "diamondcollect" || GuideManager.Instance.TaskDataNow.conditionType == "diamondbuild" || GuideManager.Instance.TaskDataNow.conditionType == "speedproduct"
                            || GuideManager.Instance.TaskDataNow.conditionType == "farmSpeed")
                        {
                            // && binds tighter than ||, so this reads as (diamondcollect and the
                            // loop check passes) or a show-guide task.
                            if (GuideManager.Instance.TaskDataNow.conditionType == "diamondcollect" && GuideManager.Instance.LoopStatusCheck() || GuideManager.Instance.TaskDataNow.type == GuideController.TaskType.G_ShowGuide)
                            {
                                if (navPoint.Obj != null)
                                {
                                    // The target is returned to its original parent before the
                                    // overlay is destroyed, so the target is not destroyed with
                                    // it.
                                    navPoint.Obj.transform.parent = parentTemp;
                                    NGUITools.MarkParentAsChanged(navPoint.Obj);
                                }
                                RemoveListener();
                                End2DGuide();
                                yield break;
                            }
                            // When the target is gone or inactive, arriveStep moves on by one for
                            // speedproduct, diamondcollect and farmSpeed, and goes back to 0 for
                            // diamondbuild.
                            if (navPoint == null || navPoint.Obj == null || !navPoint.Obj.activeInHierarchy)
                            {
                                if (navPoint.Obj != null)
                                {
                                    navPoint.Obj.transform.parent = parentTemp;
                                    NGUITools.MarkParentAsChanged(navPoint.Obj);
                                }
                                RemoveListener();
                                if (GuideManager.Instance.TaskDataNow.conditionType == "speedproduct" || GuideManager.Instance.TaskDataNow.conditionType == "diamondcollect" || GuideManager.Instance.TaskDataNow.conditionType == "farmSpeed")
                                {
                                    GuideManager.Instance.TaskDataNow.arriveStep++;
                                }
                                else if (GuideManager.Instance.TaskDataNow.conditionType == "diamondbuild")
                                {
                                    GuideManager.Instance.TaskDataNow.arriveStep = 0;
                                }
                                End2DGuide();
                                yield break;
                            }
                            yield return null;
                        }
                    }
                    else
                    {
                        // The panel was found but the target was not. crossguide and functionguide
                        // end here; other condition types reach the break below with no listener
                        // attached.
                        BJDebug.LogCR("nav Point Object is null.");
                        if (GuideManager.Instance.TaskDataNow.conditionType == "crossguide")
                        {
                            GuideManager.Instance.SendGuideEnd(false);
                            End2DGuide();
                            yield break;
                        }
                        else if (GuideManager.Instance.TaskDataNow.conditionType == "functionguide")
                        {
                            if (navPoint.Obj != null)
                            {
                                navPoint.Obj.transform.parent = parentTemp;
                                NGUITools.MarkParentAsChanged(navPoint.Obj);
                            }
                            End2DGuide();
                            yield break;
                        }
                    }
                    // Leaves the polling loop after the first time the panel is found, whatever
                    // happened above.
                    break;
                }
                else
                {
                    // Panel not found: every path below ends in End2DGuide.
                    BJDebug.LogCR("guide nav panel is null.");
                    if (GuideManager.Instance.TaskDataNow.conditionType == "functionguide")
                    {
                        // functionguide polls for the panel every 0.1 s, about 20 times over 2 s.
                        // If the panel appears, the loop stops early; if time runs out, arriveStep
                        // is reset to 0. Either way the overlay still ends below.
                        float totalTime = 2f;
                        float timeNow = 0f;
                        while (true)
                        {
                            yield return new WaitForSeconds(0.1f);
                            timeNow += 0.1f;
                            if (GameObject.Find(navPoint.Panel) == null)
                            {
    							if (!GuideManager.Instance.TaskDataNow.conditionContent.Get("isWaitServer").IsNull() && GuideManager.Instance.TaskDataNow.conditionContent.Get("isWaitServer").GetInt() == 1)
                                {
                                    // With isWaitServer set to 1 the timeout is never checked, so
                                    // the wait lasts as long as the panel stays absent.
                                    continue;;
                                }
                                if (timeNow >= totalTime)
                                {
                                    GuideManager.Instance.TaskDataNow.arriveStep = 0;
                                    break;
                                }
                                continue;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                    if (GuideManager.Instance.TaskDataNow.conditionType == "crossguide")
                    {
                        GuideManager.Instance.SendGuideEnd(false);
                    }

                    // Checks CheckProduct once a second with the mask hidden. When it returns
                    // true, arriveStep advances by one and building status is switched on again.
                    if (GuideManager.Instance.TaskDataNow.conditionType == "speedproduct")
                    {
                         while (true)
                         {
                             if (GuideManager.Instance.CheckProduct() == false)
                             {
                                 GuidePanelController.Instance.HideBG();
                                 HideColider();
                                 GuidePanelController.Instance.Switch3DBuildStatus(null, false);
                                 yield return new WaitForSeconds(1f);
                                 continue;
                             }
                             else
                             {
                                 GuideManager.Instance.TaskDataNow.arriveStep++;
                                 GuidePanelController.Instance.Switch3DBuildStatus(null , true);
                                 break;
                             }
                         }
                    }

                    // These building and farm conditions restart their task at step 0; closepanel
                    // sends the end with false instead.
                    if (GuideManager.Instance.TaskDataNow.conditionType == "diamondbuild" || GuideManager.Instance.TaskDataNow.conditionType == "farmcollect" || GuideManager.Instance.TaskDataNow.conditionType == "farmseed" || GuideManager.Instance.TaskDataNow.conditionType == "buildproduct" || GuideManager.Instance.TaskDataNow.conditionType == "rebuild" ||  GuideManager.Instance.TaskDataNow.conditionType == "build" || GuideManager.Instance.TaskDataNow.conditionType == "diamondcollect" || GuideManager.Instance.TaskDataNow.conditionType == "farmSpeed")
                    {
                        GuideManager.Instance.TaskDataNow.arriveStep = 0;
                    }
                    else if (GuideManager.Instance.TaskDataNow.conditionType == "closepanel")
                    {
                        GuideManager.Instance.SendGuideEnd(false);
                    }
                    End2DGuide();
                    yield break;
                }
            }
        }
        /// <summary>
        /// HideColider and ShowColider only switch mPointColider; the mask itself is handled by
        /// GuidePanelController.
        /// </summary>
        void HideColider()
        {
            mPointColider.SetActive(false);
        }
        void ShowColider()
        {
            mPointColider.SetActive(true);
        }
        #region 事件处理 和 填坑
        /// <summary>
        /// Adapts a GameObject plus Vector2 callback to onTrigger, skipping the reparent step in
        /// OnTriggerEnd.
        /// </summary>
        void onTriggerVector(GameObject obj, Vector2 v2)
        {
            onTrigger(obj);
        }

        /// <summary>
        /// Drag start passes resetParent false, so the target stays under the wrapper while being
        /// dragged. For farmseed targets TryNextGuide restores the parent after the drop.
        /// </summary>
        void OnTriggerDragStart()
        {
            OnTriggerEnd(null, false);
        }
        void OnTriggerNoramlEnd(GameObject obj)
        {
            OnTriggerEnd(obj);
        }
        /// <summary>
        /// ispress is ignored, so both the press and the release call OnTriggerEnd.
        /// </summary>
        void OnTriggerPress(GameObject obj, bool ispress)
        {
            OnTriggerEnd(obj);                
        }
        /// <summary>
        /// Restores the target to parentTemp, then hands over to onTrigger. A rect step with no nav
        /// point skips both checks and goes straight to onTrigger.
        /// </summary>
        void OnTriggerEnd(GameObject obj, bool resetParent= true)
        {
            // The original parent no longer exists, so the target is destroyed and onTrigger is
            // not reached.
            if (parentTemp == null && navPoint != null)
            {
                Object.DestroyImmediate(navPoint.Obj);
                return;
            }
            if (resetParent && navPoint != null)
            {
                navPoint.Obj.transform.parent = parentTemp;
                NGUITools.MarkParentAsChanged(navPoint.Obj);
                // A mainTaskGuide target that came from a UIGrid makes the main task list refresh,
                // so the grid can lay it out again.
                if (parentTemp.GetComponent<UIGrid>() != null
                   && GuideManager.Instance.TaskDataNow.conditionType == "mainTaskGuide")
                {
                    if (MainTaskController.Instance != null)
                    {
                        MainTaskController.Instance.GuideRefresh();
                    }
                }
            }
            onTrigger(obj);
        }
        /// <summary>
        /// Entry point used by the rectangle's button.
        /// </summary>
        public void onTrigger()
        {
            OnTriggerEnd(null);
        }
        /// <summary>
        /// arriveStep changes by condition type. speedproduct and diamondcollect add 2. closepanel
        /// adds 1 whether or not the loop check passes, since a failing check falls into the next
        /// branch. buildproduct adds 1 only when the loop check passes, and every other type adds
        /// 1.
        /// </summary>
        void onTrigger(GameObject obj)
        {
            if (GuideManager.Instance.TaskDataNow.conditionType == "speedproduct" || GuideManager.Instance.TaskDataNow.conditionType == "diamondcollect" )
            {
                GuideManager.Instance.TaskDataNow.arriveStep += 2;
            }
            else if (GuideManager.Instance.TaskDataNow.conditionType == "closepanel" && GuideManager.Instance.LoopStatusCheck())
            {
                GuideManager.Instance.TaskDataNow.arriveStep += 1;
            }
            else if (GuideManager.Instance.TaskDataNow.conditionType != "buildproduct")
            {
                GuideManager.Instance.TaskDataNow.arriveStep += 1;
            } 
            else if (GuideManager.Instance.LoopStatusCheck()) 
            {
                GuideManager.Instance.TaskDataNow.arriveStep += 1;
            }

            ItemDetailController.Hide();
            if (navPoint != null)
            {
                navPoint.Obj.transform.localScale = Vector3.one;
            }
            // Removes the Follow2DTarget component from the anchor.
            if (mAnchor.transform.GetComponent<Follow2DTarget>() != null)
            {
                Object.Destroy(mAnchor.transform.GetComponent<Follow2DTarget>());
            }

            // Farm seed and build-produce points only hide the overlay and keep the slot filled.
            // For drag steps, TryNextGuide later ends it after the drop.
            if (navPoint != null && (navPoint.PointType == (int)GuideNavPoint.PointNavType.Point_farmseed || navPoint.PointType == (int)GuideNavPoint.PointNavType.Point_buildproduce))
            {
                Object.Destroy(mAnchor);
                GuidePanelController.Instance.HideBG();
                Hide2DGuide(false);
                return;
            }
            // The teardown order matters: listeners are removed while navPoint is still set, the
            // slot is cleared so Create can run again, and the coroutine is stopped before the
            // object is destroyed.
            RemoveListener();
            GuidePanelController.Instance.guide2DPoint = null;
            if(cor != null) {
                this.StopCoroutine(cor);
                cor = null;
            }
            GameObject.DestroyImmediate(gameObject);
            // The next guide is only requested when CheckConditionType allows it; otherwise the
            // slot stays empty until something else calls TryGuide.
            if (CheckConditionType(GuideManager.Instance.TaskDataNow.conditionType))
            {
                GuidePanelController.Instance.TryGuide();
            }
        }
        /// <summary>
        /// Hides every pointer variant, then shows the child named "Point" plus side, for example
        /// "PointX" for side "X", only when activeRound is 1. A GuideAnim on it takes the target's
        /// sprite as its icon.
        /// </summary>
        public void SetPointSide(string side)
        {
            NGUITools.SetActiveChildren(mRound, false);
            if (mBehavior.GetCtrl("Point" + side) != null)
            {
                mBehavior.GetCtrl("Point" + side).SetActive((mStepData.activeRound == 1));
                if (mBehavior.GetCtrl("Point" + side).GetComponent<GuideAnim>() != null)
                {
                    mBehavior.GetCtrl("Point" + side).GetComponent<GuideAnim>().SetIcon(navPoint.Obj.GetComponent<UISprite>().spriteName);
                }
            }

            // The circle is shown only when activeCircle is 1.
            mCircle.SetActive((mStepData.activeCircle == 1));
        }
        /// <summary>
        /// Same naming pattern as SetPointSide: all content children are hidden, then "Content"
        /// plus type gets the text, is shown and is moved to contentPos. An unknown type leaves all
        /// of them hidden.
        /// </summary>
        public void SetContentType(string type, string content)
        {
            NGUITools.SetActiveChildren(mContent, false);
            if (mBehavior.GetCtrl("Content" + type) != null)
            {
                mBehavior.GetTextPair("Content" + type).Replace(content);
                mBehavior.GetCtrl("Content" + type).SetActive(true);
                mBehavior.GetCtrl("Content" + type).transform.localPosition = mStepData.contentPos;
            }
        }
        /// <summary>
        /// Object.Destroy removes components at the end of the frame, while AddComponent takes
        /// effect at once. This means the collider is there when Start2DGuide enables it a few
        /// lines later.
        /// </summary>
        public void CleanObj()
        {
            if (navPoint.Obj.GetComponent<UIButtonOffset>() != null)
            {
                Object.Destroy(navPoint.Obj.GetComponent<UIButtonOffset>());
            }
            if (navPoint.Obj.GetComponent<UIDragScrollView>() != null)
            {
                Object.Destroy(navPoint.Obj.GetComponent<UIDragScrollView>());
            }
            if (navPoint.Obj.GetComponent<BoxCollider>() == null)
            {
                navPoint.Obj.AddComponent<BoxCollider>();
                BJDebug.LogCR("-----------Guide Error : " + navPoint.Obj + " No Find BoxCollider. Already Add.");
            }    
        }
        /// <summary>
        /// Hooks the event that ends the step. An empty trigger or "onclick" uses onClick, "ondrag"
        /// uses the drag-drop listener if the target has one, and "onpress" uses onPress. Any other
        /// value hooks nothing.
        /// </summary>
        public void AddListener()
        {
            if (string.IsNullOrEmpty(mStepData.trigger) || mStepData.trigger == "onclick")
            {
               
                UIEventListener.Get(navPoint.Obj).onClick += OnTriggerNoramlEnd;
            }
            else if(mStepData.trigger == "ondrag")
            {
                if (navPoint.Obj.GetComponent<UIDragDropItemListener>() != null)
                {
                    navPoint.Obj.GetComponent<UIDragDropItemListener>().startDragging += OnTriggerDragStart;
                    navPoint.Obj.GetComponent<UIDragDropItemListener>().onDragDropRelease += OnTriggerDragEnd;
                }

            }else if(mStepData.trigger == "onpress")
            {
                UIEventListener.Get(navPoint.Obj).onPress += OnTriggerPress;
            }
        }

        /// <summary>
        /// Must use the same branches as AddListener, so the same handler is removed from the same
        /// event. It does nothing when the target is already gone.
        /// </summary>
        public void RemoveListener()
        {
            if (navPoint == null || navPoint.Obj == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(mStepData.trigger) || mStepData.trigger == "onclick")
            {
                UIEventListener.Get(navPoint.Obj).onClick -= OnTriggerNoramlEnd;
            }
            else if(mStepData.trigger == "ondrag")
            {
                if (navPoint.Obj.GetComponent<UIDragDropItemListener>() != null)
                {
                    navPoint.Obj.GetComponent<UIDragDropItemListener>().startDragging -= OnTriggerDragStart;
                    navPoint.Obj.GetComponent<UIDragDropItemListener>().onDragDropRelease -= OnTriggerDragEnd;
                }
                    
            }else if(mStepData.trigger == "onpress")
            {
                UIEventListener.Get(navPoint.Obj).onPress -= OnTriggerPress;
            }
        }

        /// <summary>
        /// 在拖拽之后进行完成引导的条件设置
        /// </summary>
        /// <param name="obj"></param>
        void OnTriggerDragEnd(GameObject obj)
        {
            // A new drop restarts the follow-up, so only one TryNextGuide runs at a time.
            if (Nextcor != null)
            {
                StopCoroutine(Nextcor);
                Nextcor = null;
            }
            Nextcor = StartCoroutine(TryNextGuide());

        }
        Coroutine Nextcor;
        //拖拽之后 在此处理完成引导的操作
        System.Collections.IEnumerator TryNextGuide()
        {

            // The body runs once. A farmseed target that is still active costs one frame of
            // waiting and is not checked again. A build-produce target with a passing loop check
            // waits here until it goes inactive.
            while (true)
            {
                if (navPoint.PointType == (int)GuideNavPoint.PointNavType.Point_farmseed)
                {
                    if (!navPoint.Obj.activeInHierarchy)
                    {
                        navPoint.Obj.transform.parent = parentTemp;
                        NGUITools.MarkParentAsChanged(navPoint.Obj);
                    }
                    else
                    {
                        yield return null;
                    }
                }

                if (navPoint.PointType == (int)GuideNavPoint.PointNavType.Point_buildproduce && GuideManager.Instance.LoopStatusCheck())
                {
                    while (true)
                    {
                        if (!navPoint.Obj.activeInHierarchy)
                        {
                            // This target is returned to the panel root found in Start2DGuide
                            // rather than to parentTemp.
                            navPoint.Obj.transform.parent = panelObj.transform;
                            NGUITools.MarkParentAsChanged(navPoint.Obj);
                            break;
                        }
                        else
                        {
                            yield return null;
                        }
                    }
                }
                // Ends the overlay after the drop is handled; RemoveListener runs first while
                // navPoint is still set.
                RemoveListener();
                End2DGuide();
                yield break;
            }

        }

        /// <summary>
        /// The anchor sits in the target's original parent, outside this overlay, so it has to be
        /// destroyed separately.
        /// </summary>
        public override void OnDestroy()
        {
            Object.Destroy(mAnchor);
            base.OnDestroy();

        }
        /// <summary>
        /// Hides or shows the pointer and its collider together without destroying the overlay;
        /// used for farm seed and build-produce points after a trigger.
        /// </summary>
        public void Hide2DGuide(bool active)
        {
            mRoundWrapper.SetActive(active);
            mPointColider.SetActive(active);
        }
        /// <summary>
        /// Decides whether onTrigger should start the next guide. Panel and show-guide tasks always
        /// do. The listed types do unless the target is a normal point; for example, "build" with a
        /// build point returns true, while "build" with a normal point returns false. Other types
        /// return false.
        /// </summary>
        public bool CheckConditionType(string type)
        {
            if (GuideController.IsPanelGuide(GuideManager.Instance.TaskDataNow.type))
            {
                return true;
            }
            if(GuideManager.Instance.TaskDataNow.type == GuideController.TaskType.G_ShowGuide)
            {
                return true;
            }
            if (type == "build" || type  == "functionguide" ||type == "closepanel"
			   || type == "diamondbuild" || type == "crossguide" || type == "rebuild" || type == "openland" 
			   || type  == "mainTaskGuide" || type == "visitfuncguide"  ||type == "farmSpeed")
            {
                return navPoint == null || !(navPoint.PointType == (int)GuideNavPoint.PointNavType.Point_normal);
            }
            return false;


        }
        /// <summary>
        /// The float size is cast to int pixels, so a width of 120.7 becomes 120.
        /// </summary>
        public void SetRect(Vector3 pos, Vector2 size) 
        {
            mRound.SetActive(false);
            mRect.SetActive(true);
            mRect.GetComponent<UITexture>().width = (int)size.x;
            mRect.GetComponent<UITexture>().height = (int)size.y;
            mRect.transform.localPosition = pos;
        }
        /// <summary>
        /// 设置对话内容
        /// </summary>
        /// <param name="side">引导对话所属NPC. 左 = left ; 右 = right</param>
        /// <param name="content">对话内容</param>
        public void SetContent(string side, string content)
        {
            // Only the exact strings "left" and "right" show a bubble. The content is used as a
            // key for LanguageManager, and its translated text is shown.
            NPCRightDialogContent.gameObject.SetActive(side == "right");
            NPCLeftDialogContent.gameObject.SetActive(side == "left");
            content = LanguageManager.GetInstance().GetText(content);
            if (side == "left")
            {
                NPCLeftDialogContent.text = content;
            }
            else if (side == "right")
            {
                NPCRightDialogContent.text = content;
            }
        }
        /// <summary>
        /// 设置引导对话 NPC.
        /// </summary>
        /// <param name="npcSide">左=left 右=right </param>
        public void SetNPC(string npcSide)
        {
            // Loads the NPC prefab, keeps only its "model" child under the side's model holder and
            // destroys the rest. It then loops the configured animation and applies position,
            // layer, scale, yaw and hidden parts.
            Transform modelTran = null;
            GuideStepData.GuideDialogNPC npc = null;
            if (npcSide == "left")
            {
                // Returning early also skips the animation and transform setup below, leaving the
                // existing model as it is.
                if (leftNpcName == mStepData.npcleft.npcname)
                {
                    return;
                }
                NGUITools.DestroyChildren(NPCLeftModel.transform);
                npc = mStepData.npcleft;
                GameObject obj = AssetBundleLoad.Instance.CreateGameObject(mStepData.npcleft.npcname);
                leftNpcName = mStepData.npcleft.npcname;
                modelTran = obj.transform.FindChild("model");

                // The model is moved out first, because the loaded prefab is destroyed right
                // after.
                modelTran.parent = NPCLeftModel.transform;

                NGUIUtility.SetParent(modelTran.gameObject , NPCLeftModel);
                Object.DestroyImmediate(obj);
            }
            else if (npcSide == "right")
            {
                if (rightNpcName == mStepData.npcright.npcname)
                {
                    return;
                }
                NGUITools.DestroyChildren(NPCRightModel.transform);
                npc = mStepData.npcright;
                GameObject obj = AssetBundleLoad.Instance.CreateGameObject(mStepData.npcright.npcname);
                rightNpcName = mStepData.npcright.npcname;
                modelTran = obj.transform.FindChild("model");

                modelTran.parent = NPCRightModel.transform;
                NGUIUtility.SetParent(modelTran.gameObject, NPCRightModel);
                Object.DestroyImmediate(obj);

            }
            // Reads the first Animation under the model and loops the clip named by npc.ani.
            Animation anim = modelTran.GetComponentInChildren<Animation>();
            anim.clip = anim.GetClip(npc.ani);
            anim.clip.wrapMode = WrapMode.Loop;
            anim.wrapMode = WrapMode.Loop;
            anim.Play();
            // The position goes on the holder and the model is zeroed inside it, so npc.pos alone
            // decides where the NPC stands.
            modelTran.parent.localPosition = npc.pos;
            modelTran.localPosition = Vector3.zero;
            // The layer is set to the overlay's layer, recursively, so the model is drawn with the
            // overlay.
            NGUITools.SetLayer(modelTran.gameObject, gameObject.layer);
            modelTran.localScale = Vector3.one;
            // Rotates around Y by npc.rotate degrees on top of the model's current rotation.
            modelTran.Rotate(new Vector3(0, npc.rotate, 0));
            if (npc.hideList != null)
            {
                for (int i = 0; i < npc.hideList.Count; i++)
                {
                    // FindChild takes a path relative to the model; names that are not found are
                    // logged and skipped.
                    Transform temp = modelTran.FindChild(npc.hideList[i]);
                    if (temp != null)
                    {
                        temp.gameObject.SetActive(false);
                    }
                    else
                    {
                        BJDebug.LogCG(npc.hideList[i] + " could not be found.");
                    }
                }
            }
        }
        #endregion


        #region 3D 引导部分

        /// <summary>
        /// Picks the buildings with the task's configid in the production state the condition
        /// needs: Finish for farmcollect, Idle for farmseed and buildproduct. Any other type passes
        /// a null list. Switch3DBuildStatus is always called with false.
        /// </summary>
        public void Check3DStatus()
        {
        
            string type = GuideManager.Instance.TaskDataNow.conditionType;
            List<Building> buildlist = null;

            if (type == "farmcollect")
            {
                buildlist = BuildingManager.Instance.GetProductState(
                    GuideManager.Instance.TaskDataNow.conditionContent.Get("configid").GetInt(),
                    ProductionState.Finish);

            }
            else if (type == "farmseed")
            {

                buildlist = BuildingManager.Instance.GetProductState(
                    GuideManager.Instance.TaskDataNow.conditionContent.Get("configid").GetInt(),
                    ProductionState.Idle);
            }
            else if (type == "buildproduct")
            {

                buildlist = BuildingManager.Instance.GetProductState(
                    GuideManager.Instance.TaskDataNow.conditionContent.Get("configid").GetInt(),
                    ProductionState.Idle);
            }
            GuidePanelController.Instance.Switch3DBuildStatus(buildlist, false);
        }
        #endregion
  
        /// <summary>
        /// The slot is cleared before TryGuide, because Create returns early while guide2DPoint is
        /// still set.
        /// </summary>
        public void End2DGuide()
        {
            GuidePanelController.Instance.guide2DPoint = null;
            GameObject.DestroyImmediate(gameObject);
            GuidePanelController.Instance.TryGuide();
        }
    }
}
