/*
 * Runs the in-game guide. A panel coroutine waits until the scene is ready, takes the current task
 * and step from GuideManager, and creates the dialog, 3D pointer or 2D pointer for that step.
 * While it runs, it switches the main-UI and building colliders so input reaches only the guided
 * targets. GuideStepData and GuideTaskData build steps and tasks from JSON; a task keeps its steps
 * keyed by index and tracks progress with an arriveStep cursor. AreaConfig, AreaController and
 * AreaInfo handle land areas: the config from JSON, the scene object that spawns obstacles and
 * unlocks on tap through a server command, and each area's saved unlock and obstacle state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
    public class GuidePanelController : LMonoBehaviour
    {
        public GuideDialogController dialogCtrl;
        public Guide3DPointController guide3DPoint;
        public Guide2DPointController guide2DPoint;

        /// <summary>
        /// Set by the constructor and cleared in OnDestroy. EndGuide and OnDestroy call
        /// Switch3DBuildStatus through it, so it must still refer to this panel when they run.
        /// </summary>
        public static GuidePanelController Instance;

        private const string GUI_PATH = "GuideController";

        private GameObject mBG;
        private BoxCollider mCollider;
        /// <summary>
        /// The constructor stores itself as Instance and then calls Init, which starts GuideEnum at
        /// once. The BG and Collider controls are fetched first because HideBG and ShowBG, which
        /// GuideEnum can call, use them.
        /// </summary>
        public GuidePanelController(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;
            mBG = behavior.GetCtrl("BG");
            mCollider = behavior.GetCtrl("Collider").GetComponent<BoxCollider>();
            Init();
        }
        /// <summary>
        /// Creates the panel object and parents it under the first child of the UIManager
        /// transform. When there is no UIManager it logs and returns, so the new object is never
        /// parented here.
        /// </summary>
        public static void Create()
        {
            var uiPanelObj = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);

            if (UIManager.GetInstance() == null)
            {
                BJDebug.LogCR("UIManager.GetInstance() = null");
                return;
            }
            NGUIUtility.SetParent(uiPanelObj, UIManager.GetInstance().transform.GetChild(0).gameObject);
        }
        public void Init()
        {
            TryGuide();
        }
        public MonoBehaviour behavior
        {
            get
            {
                return mBehavior;
            }
        }
        /// <summary>
        /// Each call starts a new GuideEnum coroutine. The loop branch of GuideEnum calls this
        /// again after rewinding arriveStep, which restarts the same task from the top.
        /// </summary>
        public void TryGuide()
        {
            StartCoroutine(GuideEnum());
        }
        public bool threeDStatusNow = true;
        /// <summary>
        /// The manager's current task, read when GuideEnum decides to act. Later it is compared by
        /// id with the manager's task, to tell whether that task is still the active one.
        /// </summary>
        public GuideTaskData TaskDataNow;
        /// <summary>
        /// Holds the last status passed to Switch3DBuildStatus. GuideEnum checks it so building
        /// colliders are switched back on only when they are currently off.
        /// </summary>
        public bool ThreeDBuildStatus;
        public IEnumerator GuideEnum()
        {
            // Turns guiding on and blocks input to the main UI and every building before any
            // waiting starts, so the player can't act while the guide is loading.
            GuideController.Instance.SetIsGuiding(true);
            if (MainUIController.Instance != null)
            {
                MainUIController.Instance.ToggleCollider(false);
            }
            Switch3DBuildStatus(null, false);
            // When guide 0 has ended, the coroutine waits through several stages in order. First,
            // while no guide has started and the step check for task 1 passes, it keeps the
            // background hidden. Next, while a cloud animation exists, it blocks building
            // colliders again every frame. Then it waits for the main-scene build, pauses 0.1 s,
            // and waits while a level-up panel is open. Otherwise it only waits until the manager
            // has finished loading.
            if (GuideManager.Instance.IsGuideEnd(0))
            {
                while (!GuideManager.Instance.GuideStart && GuideManager.Instance.CheckStepStatus(GuideManager.Instance.GetTaskData(1)))
                {
                    HideBG();
                    yield return null;
                }
                while (CloudAnimationController.Instance != null)
                {
                    Switch3DBuildStatus(null, false);
                    yield return null;
                }
                // The wait lasts only while the main scene is current and not loading. Leaving the
                // main scene or starting a load ends it even if buildfinish is still false.
                while (!GuideManager.Instance.buildfinish && HTSceneManager.GetInstance().IsScene(HTSceneManager.GetInstance().sceneMain) && !HTSceneManager.GetInstance().IsLoadingScene())
                {
                    yield return null;
                }
                yield return new WaitForSeconds(0.1f);
                while (LevelUpPanelController.Instance != null)
                {
                    HideBG();
                    yield return null;
                }
            }
            else
            {
                while (!GuideManager.Instance.loadfinish)
                {
                    yield return null;
                }
            }
            // The background, blur and blocking collider are shown only after all waits finish,
            // just before the current task is acted on.
            ShowBG();
            // With no net fetch or no matching task, the panel object is destroyed immediately
            // instead of showing a step.
            if (GuideManager.Instance.IsNetFetch() && GuideManager.Instance.HasMatchTask())
            {
                TaskDataNow = GuideManager.Instance.TaskDataNow;
                BJDebug.LogCR("arrviedId:" + TaskDataNow.id + "TaskDataStep" + TaskDataNow.arriveStep);
                // For a visitSceneGuide task, waits 1.5 s and sends the guide end if the visit
                // scene is not the current one. The rest of the method still runs after that.
                if (GuideManager.Instance.TaskDataNow.conditionType == "visitSceneGuide")
                {
                    Switch3DBuildStatus(null, false);
                    yield return new WaitForSeconds(1.5f);
                    if (!HTSceneManager.GetInstance().IsScene(HTSceneManager.GetInstance().sceneVisit))
                    {
                        GuideManager.Instance.SendGuideEnd(false);
                    }
                }
                // CheckTask can move arriveStep forward or send the guide end, so the step list
                // and cursor are read only after it has run.
                CheckTask();
                var stepList = TaskDataNow.GetStepList();
                // A step is shown while arriveStep is below the step count and the task is not
                // ended. The step is looked up with arriveStep as the dictionary key, so keys must
                // run from 0 to Count-1. For example, with steps at keys 0, 1 and 2, arriveStep 2
                // shows the third step, and arriveStep 3 moves on to the loop or end branches.
                if (TaskDataNow.arriveStep < stepList.Count && !TaskDataNow.isEnd)
                {
                    GuideStepData stepData = stepList[TaskDataNow.arriveStep];
                    // cameraMove holds a building config id as text. When it is set, camera motion
                    // stops and the camera centers on the first building with that config before
                    // the step appears. int.Parse throws if the text is not a number.
                    if (!string.IsNullOrEmpty(TaskDataNow.cameraMove))
                    {
                        List<Building> buildings = BuildingManager.Instance.GetBuildingsByConfigId(int.Parse(TaskDataNow.cameraMove));
                        if (buildings != null)
                        {
                            if (buildings.Count > 0)
                            {
                                MultiTouch.Instance.cameraMove.StopCameraMove();
                                MultiTouch.Instance.cameraMove.MoveCameraToMiddle(buildings[0].transform);
                            }
                        }
                    }
                    // Step types are paired, and each pair goes to one presenter's Create. A step
                    // type not listed here creates nothing, and the background stays shown.
                    switch (stepData.stepType)
                    {
                        case GuideController.StepType.CoupleDialog:
                        case GuideController.StepType.SingleDialog:
                            GuideDialogController.Create(stepData);
                            break;
                        case GuideController.StepType.Scene3DArrow:
                        case GuideController.StepType.SceneGuide:
                            Guide3DPointController.Create(stepData);
                            break;
                        case GuideController.StepType.DialogAndGuide:
                        case GuideController.StepType.UIGuide:
                            Guide2DPointController.Create(stepData);
                            break;
                    }
                }
                else if (TaskDataNow.type == GuideController.TaskType.G_Loop && !TaskDataNow.isEnd && !GuideManager.Instance.LoopStatusCheck())
                {
                    switch (TaskDataNow.conditionType)
                    {
                        case "rebuild":
                            TaskDataNow.arriveStep--;
                            break;
                        default:
                            TaskDataNow.arriveStep = 0;
                            break;
                    }
                    TryGuide();
                }
                else
                {
                    // Here the task is past its last step or already ended. Building colliders are
                    // switched back on with the except list saved by the last Switch3DBuildStatus
                    // call. If the manager still holds this same task and it is unfinished, the
                    // guide end is sent.
                    if (!ThreeDBuildStatus && HTSceneManager.GetInstance().IsScene(HTSceneManager.GetInstance().sceneMain) && !HTSceneManager.GetInstance().IsLoadingScene())
                    {
                        Switch3DBuildStatus(exceptListTemp, true);
                    }
                    if (GuideManager.Instance.TaskDataNow != null && TaskDataNow.id == GuideManager.Instance.TaskDataNow.id)
                    {
                        if (!TaskDataNow.isEnd)
                        {
                            GuideManager.Instance.SendGuideEnd(false);
                        }
                    }
                }
            }
            else
            {
                UnityEngine.Object.DestroyImmediate(gameObject);
            }
        }
        /// <summary>
        /// exceptListTemp keeps the last except list so GuideEnum can apply it again. boxcollders
        /// is shared scratch storage that each loop overwrites.
        /// </summary>
        List<Building> exceptListTemp;
        BoxCollider[] boxcollders;
        /// <summary>
        /// Sets the root BoxCollider and every child BoxCollider of each building to status.
        /// Buildings in exceptList are skipped, and their colliders are forced on instead. For
        /// example, status false with exceptList [A] leaves only A tappable. A null exceptList
        /// means no exceptions. Each exceptList entry needs a live gameObject with a BoxCollider on
        /// its root; buildings with no Behavior or gameObject are skipped only in the main loop.
        /// </summary>
        public void Switch3DBuildStatus(List<Building> exceptList, bool status)
        {
            ThreeDBuildStatus = status;
            exceptListTemp = exceptList;
            Dictionary < int, Building > buildings = BuildingManager.Instance.GetBuildingDict();
            if (exceptList == null)
            {
                exceptList = new List<Building>();
            }
            else
            {
                for (int i = 0; i < exceptList.Count; i++)
                {
                    exceptList[i].gameObject.GetComponent<BoxCollider>().enabled = true;
                    boxcollders = exceptList[i].gameObject.GetComponentsInChildren<BoxCollider>();
                    for (int k = 0; k < boxcollders.Length; k++)
                    {
                        boxcollders[k].enabled = true;
                    }
                }
            }
            foreach (var building in buildings.Values)
            {
                if (!exceptList.Contains(building))
                {
                    if(building.Behavior == null || building.gameObject == null)
                    {
                        continue;
                    }
                    building.gameObject.GetComponent<BoxCollider>().enabled = status;
                    boxcollders = building.gameObject.GetComponentsInChildren<BoxCollider>();
                    for (int k = 0; k < boxcollders.Length; k++)
                    {
                        boxcollders[k].enabled = status;
                    }
                }
            }
        }
        /// <summary>
        /// Gives input back to the main UI and all buildings before destroying the panel. Colliders
        /// are restored only when the main UI exists.
        /// </summary>
        public void EndGuide()
        {
            if (MainUIController.Instance != null)
            {
                MainUIController.Instance.ToggleCollider(true);
                Instance.Switch3DBuildStatus(null, true);
            }
            UnityEngine.Object.Destroy(gameObject);
        }

        /// <summary>
        /// HideBG and ShowBG switch the background, the UI blur camera and the full-screen blocking
        /// collider together, so input is blocked exactly when the dim background is shown.
        /// </summary>
        public void HideBG()
        {
            mBG.SetActive(false);
            if (UIManager.GetInstance() != null)
            {
                UIManager.GetInstance().SetBlurCamera(false);
            }
            mCollider.enabled = false;
        }
        public void ShowBG()
        {
            mBG.SetActive(true);
            if (UIManager.GetInstance() != null)
            {
                UIManager.GetInstance().SetBlurCamera(true);
            }
            mCollider.enabled = true;
        }
        /// <summary>
        /// Runs once per GuideEnum, before a step is chosen. Depending on conditionType, it may
        /// register net listeners, skip step 0, or send the guide end; sending the end does not
        /// stop the rest of GuideEnum.
        /// </summary>
        public void CheckTask()
        {
            // Net listeners are added on the first step for every task, and on every step for
            // rebuild and callpanel tasks.
            if (TaskDataNow.arriveStep == 0 || TaskDataNow.conditionType == "rebuild" || TaskDataNow.conditionType == "callpanel")
            {
                GuideManager.Instance.AddNetEventListener(TaskDataNow);
            }
            // A mainTaskGuide task starts at step 1 instead of 0 when the main-task controller
            // exists and its isActlve flag is set.
            if (TaskDataNow.arriveStep == 0 && TaskDataNow.conditionType == "mainTaskGuide" && MainTaskController.Instance != null && MainTaskController.Instance.isActlve)
            {
                TaskDataNow.arriveStep++;
            }
            if (TaskDataNow.arriveStep == 0 && TaskDataNow.conditionType == "visitfuncguide")
            {
                // Ends the guide when no building has the configid named in conditionContent.
                var buildings = BuildingManager.Instance.GetBuildingsByConfigId(TaskDataNow.conditionContent.Get("configid").GetInt());
                if (buildings.Count == 0)
                {
                    GuideManager.Instance.SendGuideEnd(false);
                }
            }
            if (TaskDataNow.conditionType == "farmSpeed" && !GuideManager.Instance.CanActiveGuide(TaskDataNow.id))
            {
                GuideManager.Instance.SendGuideEnd(false);
            } 
            if (TaskDataNow.conditionType == "speedproduct")
            {
                // The local variable named gameObject hides the panel's own gameObject inside this
                // block. The guide ends when no scene object has the configPanel name.
                var gameObject = GameObject.Find(TaskDataNow.conditionContent.Get("configPanel").GetString());
                if (gameObject == null)
                {
                    GuideManager.Instance.SendGuideEnd(false);
                }
            }
        }
        /// <summary>
        /// Undoes what GuideEnum set up. Colliders are restored through Instance before Instance is
        /// set to null; then guiding is turned off and the blur camera is switched off.
        /// </summary>
        public override void OnDestroy()
        {
            if (MainUIController.Instance != null)
            {
                MainUIController.Instance.ToggleCollider(true);
                Instance.Switch3DBuildStatus(null, true);
            }
            Instance = null;
            GuideController.Instance.SetIsGuiding(false);
            if (UIManager.GetInstance() != null)
            {
                UIManager.GetInstance().SetBlurCamera(false);
            }
        }
    }
    /// <summary>
    /// One guide step parsed from JSON. Most display fields come from a JSON string stored under
    /// npc, so when npc is empty they keep their default values.
    /// </summary>
    public class GuideStepData
    {
        public int id
        {
            get;
            private set;
        }
        public int step
        {
            get;
            private set;
        }
        public GuideController.StepType stepType
        {
            get;
            private set;
        }
        public int targetId
        {
            get;
            private set;
        }
        public string content
        {
            get;
            private set;
        }

        public string npcside
        {
            get;
            private set;
        }

        public string side
        {
            get;
            private set;
        }

        public string type
        {
            get;
            private set;
        }
        public Vector3 pos
        {
            get;
            private set;
        }
        public Vector2 size
        {
            get;
            private set;
        }
        public Vector3 contentPos
        {
            get;
            private set;
        }

        public int pointSide
        {
            get;
            private set;
        }
        public string contenttype
        {
            get;
            private set;
        }
        public int activeCircle
        {
            get;
            private set;
        }
        public int activeRound
        {
            get;
            private set;
        }
        public GuideDialogNPC npcleft;
        public GuideDialogNPC npcright;
        public string trigger;
        /// <summary>
        /// NPC placement for a dialog side. z is fixed at -15, and rotate is read as an int and
        /// stored as a float. hide is split on '|', so "a|b" gives the list [a, b]; an empty hide
        /// leaves the list empty.
        /// </summary>
        public class GuideDialogNPC
        {
            public string npcname;
            public string ani;
            public List<string> hideList = new List<string>();
            public Vector3 pos;
            public float rotate;
            public GuideDialogNPC(JsonValue json)
            {
                npcname = json.Get("name").GetString();
                ani = json.Get("ani").GetString();
                pos = new Vector3(json.Get("x").GetFloat(), json.Get("y").GetFloat(), -15f);
                rotate = json.Get("rotate").GetInt();
                var hideStr = json.Get("hide").GetString();
                if (!string.IsNullOrEmpty(hideStr))
                {
                    string[] hidearray = hideStr.Split('|');
                    for (int i = 0; i < hidearray.Length; i++)
                    {
                        hideList.Add(hidearray[i]);
                    }
                }
            }
        }
        /// <summary>
        /// Both stay at zero unless the npc JSON has springoffset or offset.
        /// </summary>
        public Vector3 PanelOffset = Vector3.zero;
        public Vector3 Offset = Vector3.zero;
        public GuideStepData(JsonValue json)
        {
            id = json.Get("id").GetInt();
            step = json.Get("step").GetInt();
            stepType = (GuideController.StepType)json.Get("stepType").GetInt();
            targetId = json.Get("targetId").GetInt();
            content = json.Get("content").GetString();
            var npcstr = json.Get("npc").GetString();
            if (!string.IsNullOrEmpty(npcstr))
            {
                var npcjson = JsonUtility.ToObjectFromJS(npcstr);
                side = npcjson.Get("side").GetString();
                contenttype = npcjson.Get("contenttype").GetString();
                trigger = npcjson.Get("trigger").GetString();
                type = npcjson.Get("type").GetString();
                var left = npcjson.Get("left");
                // A missing sub-object is detected by its ToString result being empty.
                if (!string.IsNullOrEmpty(left.ToString()))
                {
                    npcleft = new GuideDialogNPC(left);
                }
                var npcstrside = npcjson.Get("npcside");
                if (!string.IsNullOrEmpty(npcstrside.ToString()))
                {
                    npcside = npcstrside.ToString();
                }
                var right = npcjson.Get("right");
                if (!string.IsNullOrEmpty(right.ToString()))
                {
                    npcright = new GuideDialogNPC(right);
                }
                // These three come from the outer json, yet they are read only when npc is not
                // empty; otherwise they stay 0.
                pointSide = json.Get("pointSide").GetInt();
                activeCircle = json.Get("activeCircle").GetInt();
                activeRound = json.Get("activeRound").GetInt();
                var offset = npcjson.Get("offset");
                if (!string.IsNullOrEmpty(offset.ToString()))
                {
                    Offset = new Vector3(offset.Get("x").GetFloat(), offset.Get("y").GetFloat(), offset.Get("z").GetFloat());
                }
                var rectpos = npcjson.Get("rectpos");
                if (!string.IsNullOrEmpty(rectpos.ToString()))
                {
                    pos = new Vector3(rectpos.Get("x").GetFloat(), rectpos.Get("y").GetFloat(), rectpos.Get("z").GetFloat());
                }
                var rectsize = npcjson.Get("rectsize");
                if (!string.IsNullOrEmpty(rectsize.ToString()))
                {
                    // size is a Vector2, so this two-value Vector3 is converted: width becomes x
                    // and height becomes y.
                    size = new Vector3(rectsize.Get("width").GetFloat(), rectsize.Get("height").GetFloat());
                }
                var ContentPos = npcjson.Get("ContentPos");
                if (!string.IsNullOrEmpty(ContentPos.ToString()))
                {
                    contentPos = new Vector3(ContentPos.Get("x").GetFloat(), ContentPos.Get("y").GetFloat(), ContentPos.Get("z").GetFloat());
                }
                var springoffset = npcjson.Get("springoffset");
                if (!string.IsNullOrEmpty(springoffset.ToString()))
                {
                    PanelOffset = new Vector3(springoffset.Get("x").GetFloat(), springoffset.Get("y").GetFloat(), springoffset.Get("z").GetFloat());
                }
            }
        }
    }

    /// <summary>
    /// One guide task parsed from JSON, with its steps added afterwards through Add. arriveStep is
    /// the step cursor that GuideEnum, CheckTask and GotoNextStep read and change.
    /// </summary>
    public class GuideTaskData
    {
        public int id;
        public GuideController.TaskType type;
        public int action;
        public int preGuideId;
        public int level;
        public int levelLimit;
        public string conditionType;
        /// <summary>
        /// Parsed from a JSON string inside the task JSON. CheckTask reads configid and configPanel
        /// from it, and the constructor reads buildPos and buildPosList.
        /// </summary>
        public JsonValue conditionContent;
        public string cameraMove;
        public string produceFinish;
        public Vector3 buildPos;
        public JsonValue buildList;
        public EventDelegate.Callback EndEvent;
        public int arriveStep;
        /// <summary>
        /// Writing mIsEnd directly skips the EndEvent callback that the isEnd setter runs.
        /// </summary>
        public bool mIsEnd;
        /// <summary>
        /// Setting true runs EndEvent once and then clears it, so setting true again does not run
        /// it a second time. Setting false runs nothing.
        /// </summary>
        public bool isEnd
        {
            get
            {
                return mIsEnd;
            }
            set
            {
                mIsEnd = value;
                if (mIsEnd && EndEvent != null)
                {
                    EndEvent();
                    EndEvent = null;
                }
            }
        }
        public GuideTaskData(JsonValue json)
        {
            id = json.Get("id").GetInt();
            type = (GuideController.TaskType)json.Get("type").GetInt();
            action = json.Get("action").GetInt();
            preGuideId = json.Get("preGuideId").GetInt();
            level = json.Get("level").GetInt();
            levelLimit = json.Get("levelLimit").GetInt();
            conditionType = json.Get("conditionType").GetString();
            conditionContent = JsonUtility.ToObjectFromJS(json.Get("conditionContent").GetString());
            cameraMove = json.Get("cameraMove").GetString();
            produceFinish = json.Get("produceFinish").GetString();
            // buildPos is set only when conditionContent has buildPos, and otherwise stays zero.
            // buildList is kept as raw JSON.
            var pos = conditionContent.Get("buildPos");
            buildList = conditionContent.Get("buildPosList");
            if (!string.IsNullOrEmpty(pos.ToString()))
            {
                buildPos = new Vector3(pos.Get("x").GetFloat(), pos.Get("y").GetFloat(), pos.Get("z").GetFloat());
            }
        }
        /// <summary>
        /// Steps keyed by index. GuideEnum looks steps up with arriveStep as the key.
        /// </summary>
        private Dictionary<int, GuideStepData> mStepList = new Dictionary<int, GuideStepData>();

        public Dictionary<int, GuideStepData> GetStepList()
        {
            return mStepList;
        }
        public int StepCount
        {
            get
            {
                return mStepList.Count;
            }
        }

        /// <summary>
        /// The first step added for an index is kept, and later ones for the same index are
        /// ignored.
        /// </summary>
        public void Add(int index, GuideStepData data)
        {
            if(!mStepList.ContainsKey(index))
            {
                mStepList.Add(index, data);
            }
        }
        /// <summary>
        /// Returns null for an unknown index instead of throwing.
        /// </summary>
        public GuideStepData Get(int index)
        {
            GuideStepData data = null;
            if (mStepList.ContainsKey(index))
            {
                data = mStepList[index];
            }
            return data;
        }
        /// <summary>
        /// Moves the cursor forward until the last step, then marks the task ended. With 3 steps,
        /// arriveStep goes 0 → 1 → 2, and the next call sets isEnd (running EndEvent) and leaves
        /// the cursor at 2.
        /// </summary>
        public void GotoNextStep()
        {
            if (!isEnd && arriveStep != mStepList.Count - 1)
            {
                arriveStep++;
            }
            else
            {
                isEnd = true;
            }
        }
    }
    /// <summary>
    /// Area unlock settings from JSON. costInfo and obstacleInfo are JSON strings parsed
    /// separately, and one ObstacleInfo is built for each obstacleInfo entry.
    /// </summary>
    public class AreaConfig
    {
        public AreaConfig(JsonValue json)
        {
            AreaID = json.Get("id").GetInt();
            UnlockLevel = json.Get("level").GetInt();
            Cost = new CostInfo();
            Cost.InitInfo(JsonUtility.ToObjectFromJS(json.Get("costInfo").GetString()));
            JsonValue obstacleArray = JsonUtility.ToObjectFromJS(json.Get("obstacleInfo").GetString());
            ObstacleList = new List<ObstacleInfo>();
            for (int i = 0, count = obstacleArray.GetLength(); i < count; i++)
            {
                ObstacleList.Add(new ObstacleInfo(obstacleArray.Get(i)));
            }
            // Takes the absolute value, so envValue -5 and 5 both give Develop 5.
            Develop = Mathf.Abs(json.Get("envValue").GetInt());
        }
        public int AreaID
        {
            get;
            private set;
        }
        public int Develop
        {
            get;
            private set;
        }
        public int UnlockLevel
        {
            get;
            private set;
        }
        public CostInfo Cost
        {
            get;
            private set;
        }
        public List<ObstacleInfo> ObstacleList
        {
            get;
            private set;
        }
        /// <summary>
        /// Searches ObstacleList by id in order and returns the first match. When none is found it
        /// logs and returns null, and SetObstacles skips that id.
        /// </summary>
        public ObstacleInfo GetObstacleInfo(int id)
        {
            for (int i = 0; i < ObstacleList.Count; i++)
            {
                if (ObstacleList[i].Id == id)
                {
                    return ObstacleList[i];
                }
            }
            BJDebug.LogCG("No Find ObstacleInfo id : " + id);
            return null;
        }
    }
    /// <summary>
    /// Scene object for one land area. It finds its tap target, spawns the area's obstacles and
    /// shows a flag once the player level is high enough. On tap it opens either the lock
    /// description or the unlock panel, and it removes itself once unlocked.
    /// </summary>
    public class AreaController : LMonoBehaviour
    {
        public AreaConfig Config;
        GameObject touchObj;
        GameObject flagObj;
        bool isAddlistener;
        public MultiTouchItem touchItem
        {
            get;
            protected set;
        }
        public AreaController(LSharpBehavior behavior)
            : base(behavior)
        {
            // Only the first child with a MeshCollider becomes the tap target. With no such child,
            // no touch item is added and the area can't be tapped.
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).GetComponent<MeshCollider>() != null)
                {
                    touchObj = transform.GetChild(i).gameObject;
                    break;
                }

            }
            if (touchObj != null)
            {
                touchItem = touchObj.AddComponent<MultiTouchItem>();
                touchItem.OnTapEvent = OnTap;
                touchItem.OnReleased = OnRelease;
            }
        }
        /// <summary>
        /// Removes the level-up listener if it is still registered, so the destroyed controller
        /// gets no more callbacks.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            if (isAddlistener)
            {
                isAddlistener = false;
                EventNotificationCenter.GetInstance().RemoveListener<int, int>("player_level_up", InitFlag);
            }
        }

        /// <summary>
        /// Obstacles are spawned before the unlock check. An area that is already unlocked adds its
        /// develop value and destroys its own object at once. A locked area registers with the
        /// manager, stays active and sets up its flag.
        /// </summary>
        public void Init(int id)
        {
            Config = LandUnlockManager.Instance.GetAreaConfig(id);
            SetObstacles();
            if (LandUnlockManager.Instance.IsUnlock(Config.AreaID))
            {
                Unlock(true);
            }
            else
            {
                LandUnlockManager.Instance.AddAreaController(this);
                gameObject.SetActive(true);
                InitFlag(0, 0);
            }
        }
        /// <summary>
        /// PreRefresh hides the flag and PostRefresh shows it again. Both do nothing before a flag
        /// exists.
        /// </summary>
        public void PreRefresh()
        {
            if (flagObj != null)
            {
                flagObj.SetActive(false);
            }
        }
        public void PostRefresh()
        {
            if (flagObj != null)
            {
                flagObj.SetActive(true);
            }
        }
        /// <summary>
        /// Its signature matches the player_level_up event; the level is read from
        /// PlayerLevelManager, not from the arguments. Once the level reaches UnlockLevel, it
        /// spawns the flag and drops the listener; until then it registers the listener once,
        /// guarded by isAddlistener. For example, with UnlockLevel 10, a level-8 player gets a
        /// listener, and the next event at level 10 spawns the flag.
        /// </summary>
        void InitFlag(int pre = 0, int cur = 0)
        {
            if (Config.UnlockLevel <= PlayerLevelManager.Instance.currentLevel)
            {
                GameObject effectObj = AssetBundleLoad.Instance.CreateGameObject("Flag");
                UIHelper.ResetTransform(effectObj, transform.Find("Flag").gameObject);
                effectObj.transform.eulerAngles = Vector3.zero;
                if (isAddlistener)
                {
                    isAddlistener = false;
                    EventNotificationCenter.GetInstance().RemoveListener<int, int>("player_level_up", InitFlag);
                }
                flagObj = effectObj;
            }
            else
            {
                if (!isAddlistener)
                {
                    isAddlistener = true;
                    EventNotificationCenter.GetInstance().AddListener<int, int>("player_level_up", InitFlag);
                }
            }
        }
        /// <summary>
        /// Adds the develop value and destroys the area object. For a live unlock (init false) it
        /// also shows an env tip at the area, plays a sound and refreshes the area meshes.
        /// transform can still be used after Destroy because Unity destroys the object at the end
        /// of the frame.
        /// </summary>
        void Unlock(bool init)
        {
            EnvManager.Instance.AddDevelop(Config.Develop);
            gameObject.SetActive(false);
            UnityEngine.Object.Destroy(gameObject);
            if (!init)
            {
                HudItemController.Instance.CreateEnvTip(transform, false, Config.Develop);
                AudioManager.Instance.PlaySound("land_unlock", null, false);
                LandUnlockManager.Instance.RefreshAreaMesh();
            }
        }
        /// <summary>
        /// An unlocked area spawns only the obstacle ids still in its saved AreaInfo. A locked area
        /// spawns every configured obstacle.
        /// </summary>
        void SetObstacles()
        {
            if (LandUnlockManager.Instance.IsUnlock(Config.AreaID))
            {
                List<int> list = LandUnlockManager.Instance.GetAreaInfo(Config.AreaID).ObstacleList;
                for (int i = 0, count = list.Count; i < count; i++)
                {
                    ObstacleInfo info = Config.GetObstacleInfo(list[i]);
                    if (info != null)
                    {
                        CreateObstacle(info);
                    }
                }
            }
            else
            {
                for (int i = 0, count = Config.ObstacleList.Count; i < count; i++)
                {
                    CreateObstacle(Config.ObstacleList[i]);
                }
            }
        }
        void CreateObstacle(ObstacleInfo info)
        {
            var parent = SceneController.Instance.ObstacleContainer;
            // Spawning runs as a coroutine on NetHeartBeatManager, with the obstacle config size.
            // Del is passed as the callback for each created object.
            NetHeartBeatManager.Instance.StartCoroutine(MapWidgetFactory.Instance.Create(MapWidgetType.Obstacle, parent, info, ObstacleManager.Instance.GetConfig(info.ConfigId).Size, Del));
        }

        void Del(GameObject obj)
        {
            // Tags the spawned obstacle with this area's id.
            var obstacle = BaseBehavior.GetControllerObj<Obstacle>(obj);
            obstacle.SetAreaId(Config.AreaID);
        }

        /// <summary>
        /// During a guide, a tap goes through only for openland tasks, which also point the 3D
        /// guide at this area. In visit mode, or when the area is already unlocked, it stops after
        /// setting the touch register. A locked tap plays a sound, drops leaves where the pointer
        /// ray first hits a mesh collider, and places a new LandAnchor at the first viewport ray
        /// position, returning early if there is none. Below UnlockLevel it opens the lock
        /// description; otherwise it opens the unlock panel.
        /// </summary>
        public void OnTap(Gesture gesture)
        {
            if (GuideController.Instance.IsGuiding())
            {
                if (GuideManager.Instance.TaskDataNow.conditionType == "openland")
                {
                    GuidePanelController.Instance.guide3DPoint.guideTarget = touchObj;
                }
                else
                {
                    return;
                }
            }
            MultiTouch.Instance.Reg = touchObj;
            if (GlobalConfig.isVisitModel)
            {
                return;
            }
            if (LandUnlockManager.Instance.IsUnlock(Config.AreaID))
            {
                return;
            }
            AudioManager.Instance.PlaySound("lock_area", gameObject, false);
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            var colliderInfo = PhysisUtil.RayCastGetFirstMeshCollider(ray);
            EffectHelper.Create("DropLeaf", colliderInfo.point, 3f);
            var list = PhysisUtil.GetPositionByRayFromViewport(Camera.main);
            if (list.Count == 0)
            {
                return;
            }
            GameObject dest = new GameObject("LandAnchor");
            dest.transform.position = list[0];
            if (PlayerLevelManager.Instance.currentLevel < Config.UnlockLevel)
            {
                LandUnlockPanelController.OpenLockDesc(dest, Config);
                return;
            }
            //解锁土地
            LandUnlockPanelController.OpenUnlock(dest, Config, () =>
            {
                // UnlockLand is called directly when CostCheck returns true, and is also passed to
                // CostCheck as an argument.
                if (RewardManager.Instance.CostCheck(Config.Cost, true, UnlockLand))
                {
                    UnlockLand();
                }
            });
        }
        /// <summary>
        /// Sends the unlock command with this area's id through the delay manager; OnUnlockSuccess
        /// handles the reply.
        /// </summary>
        private void UnlockLand()
        {
            SocketNetCommand command = new SocketNetCommand(21122, OnUnlockSuccess);
            command.AddField("areaId", Config.AreaID);
            SocketDelayManager.Instance.SendDelay(command);
        }
        private void OnUnlockSuccess(JsonValue json)
        {
            // Applies the currency changes from the reply, marks the saved area unlocked with its
            // full obstacle list, and then runs the live unlock path.
            RewardManager.Instance.ProcessCurrency(json, null, null);
            LandUnlockManager.Instance.GetAreaInfo(Config.AreaID).Unlock();
            Unlock(false);
        }
        public void OnRelease(Gesture gesture)
        {
            // Releasing a touch on the area closes any open building tool.
            BuildingToolsController.Instance.Close();
        }
    }
    /// <summary>
    /// Saved unlock state for one area. It starts locked with no obstacles. Refresh loads server
    /// data and marks the area unlocked, Unlock marks it unlocked and fills it from config, and
    /// ClearObstacle removes one obstacle id.
    /// </summary>
    public class AreaInfo
    {
        public AreaInfo(int id)
        {
            ID = id;
            IsUnlock = false;
            ObstacleList = new List<int>();
        }
        public int ID
        {
            get;
            private set;
        }
        public bool IsUnlock
        {
            get;
            private set;
        }

        public List<int> ObstacleList
        {
            get;
            private set;
        }
        public void Refresh(JsonValue json)
        {
            IsUnlock = true;
            // Refresh swaps in a new list, so code that held the old list keeps its old contents.
            ObstacleList = new List<int>();
            JsonValue obstacles = json.Get("obstacleArray");
            JsonUtility.CopyJsonToIntList(obstacles, ObstacleList);
        }
        public void Unlock()
        {
            IsUnlock = true;
            // Unlock clears and refills the existing list in place, so it fills with every
            // configured obstacle id.
            ObstacleList.Clear();
            List<ObstacleInfo> obstacles = LandUnlockManager.Instance.GetAreaConfig(ID).ObstacleList;
            for (int i = 0, count = obstacles.Count; i < count; i++)
            {
                ObstacleList.Add(obstacles[i].Id);
            }
        }
        public void ClearObstacle(int id)
        {
            // Removes only the first match and does nothing if the id is not in the list.
            ObstacleList.Remove(id);
        }
    }
}
