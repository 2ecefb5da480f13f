/*
 * Builds the island scene at load time and then handles a few scene-wide effects. The constructor
 * publishes Instance, looks up the container objects and starts BuildingInit. BuildingInit
 * prepares every configured area and then chains _CreateHighestPriority and CreateByType.
 * Buildings matched by highestIdList are created first while load progress is reported, and the
 * login manager is then told to finish and awaited until it is gone. The remaining entries of
 * BuildingManager.Instance.WidgetInfoList are created in groups, the list is emptied and
 * "build_init_finish" is broadcast. OnStart runs separately when "ui_init_over" fires, and
 * StopInit can abort the build chain at either stage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Base
{
    public class SceneController : LMonoBehaviour
    {
        public static SceneController Instance;

        public Dictionary<Vector3, SimObject> isoPositionDict = new Dictionary<Vector3, SimObject>();

        public GameObject BuildingContainer;
        public GameObject ObstacleContainer;
        public GameObject AnimalContainer;
        public BallPlace ballPlace;
        GameObject smogObj;
        GameObject SeaMoveLight;
        private bool isAddListener = false;

        private Coroutine initCoroutine;
        private Coroutine createTypeCoroutine;

        /// <summary>
        /// Config ids or building types that are created before everything else; its Count (five)
        /// is also the divisor in the progress formula of _CreateHighestPriority.
        /// </summary>
        private List<int> highestIdList = new List<int>() { 16, 14000, 17, 15, 12 };

        public SceneController(LSharpBehavior behavior)
            : base(behavior)
        {
            Instance = this;
            GameManager.GetInstance().AcrossDay();

            NetHeartBeatManager.Instance.KeepHeartBeat();

            BuildingContainer = mBehavior.GetCtrl("Building");
            ballPlace = LSharpHelper.GetLSharp<BallPlace>(mBehavior.GetCtrl("BallPlace"));
            ObstacleContainer = mBehavior.GetCtrl("Obstacle");
            AnimalContainer = mBehavior.GetCtrl("Animal");
            smogObj = mBehavior.GetCtrl("Smog");

            SeaMoveLight = mBehavior.GetCtrl("boguang");

            BuildingDefinition.Setup();
            // OnStart is driven by the "ui_init_over" event rather than by the building coroutines
            // started below; isAddListener lets OnDestroy remove the handler exactly once.
            EventNotificationCenter.GetInstance().AddListener("ui_init_over", new EventNotificationCenter.Callback(OnStart));
            isAddListener = true;
            // The handle is kept so StopInit can cancel the first stage of the build chain.
            initCoroutine = mBehavior.StartCoroutine(BuildingInit());
        }

        IEnumerator BuildingInit()
        {
            //初始化区域的可砌造性
            Transform lighthouse = mBehavior.GetCtrl("lighthouse").transform;
            // Each configured area gets its lighthouse marker hidden and recoloured and its land
            // under islandSlide initialised; either object may be absent and is then skipped.
            foreach (int areaId in UnlockAreaManager.GetInstance().GetConfigAllAreas())
            {
                string name = "area" + areaId.ToString();
                Transform tf = lighthouse.Find(name);
                if (tf != null)
                {
                    ArmatureSetActive arm = LSharpHelper.GetLSharp<ArmatureSetActive>(tf.gameObject);
                    arm.Set(false);
                    TransformColorController.Create(tf.parent.gameObject, "build");
                }
                // The area's land: its lock, flag and obstacles (nothing else starts an AreaController).
                Transform land = mBehavior.GetCtrl("islandSlide").transform.Find(name);
                if (land != null)
                {
                    LSharpHelper.GetLSharp<AreaController>(land.gameObject).Init(areaId);
                }
            }

            // Building creation begins only after every area has been initialised.
            yield return StartCoroutine(_CreateHighestPriority());
        }

        private IEnumerator PlayExplorerAnim(Building build)
        {
            build.PlayAnimation("ruchang", "idle");
            yield return null;
        }

        private IEnumerator _CreateHighestPriority()
        {
            int count = 0;
            // Walks the list backwards so RemoveAt(i) only shifts entries already visited;
            // CreateByType later builds from whatever entries are left.
            for (int i = BuildingManager.Instance.WidgetInfoList.Count - 1; i >= 0; i--)
            {
                MapWidgetInfo info = BuildingManager.Instance.WidgetInfoList[i];
                int configId = info.ConfigId;
                BuildingConfig config = BuildingManager.Instance.GetBuildingConfigByID(configId);
                // An entry qualifies if either its config id or its config's Type appears in
                // highestIdList.
                if (highestIdList.Contains(configId) || highestIdList.Contains(config.Type))
                {
                    yield return MapWidgetFactory.Instance.Create(MapWidgetType.Building, BuildingContainer, info, config.Size);
                    BuildingManager.Instance.WidgetInfoList.RemoveAt(i);
                    count++;
                    // Maps progress into the 0.7 to 1.0 band; for example, after the first match
                    // count is 1 and the value is 0.7 + 2 / 5 × 0.3 = 0.82.
                    SetLoadProgress(0.70000005f + (float)(count + 1) / (float)highestIdList.Count * 0.29999995f);
                }
            }
            // Starts every building that exists so far, which at this point includes the priority
            // buildings just created.
            foreach (Building building in BuildingManager.Instance.GetBuildingDict().Values)
            {
                building.OnStart();
            }
            if (SysLoginManager.GetInstance() != null)
            {
                SysLoginManager.GetInstance().LoginFinish();
                // Polls once per frame until the login manager's instance is gone, so CreateByType
                // does not begin while it is still present.
                while (SysLoginManager.GetInstance() != null)
                {
                    yield return 0;
                }
            }
            // Stored separately from initCoroutine so StopInit can also stop this second stage.
            createTypeCoroutine = mBehavior.StartCoroutine(CreateByType());
        }


        private IEnumerator CreateByType()
        {
            List<BuildingInfo> WidgetInfoList = BuildingManager.Instance.WidgetInfoList;
            Dictionary<int, List<MapWidgetInfo>> typeDict = new Dictionary<int, List<MapWidgetInfo>>();
            // Groups the remaining entries by ConfigId; for example, three entries with id 7 and
            // one with id 9 give two lists, each keeping its entries in list order.
            for (int i = 0; i < BuildingManager.Instance.WidgetInfoList.Count; i++)
            {
                int configId = WidgetInfoList[i].ConfigId;
                if (!typeDict.ContainsKey(configId))
                {
                    List<MapWidgetInfo> infoList = new List<MapWidgetInfo>();
                    infoList.Add(WidgetInfoList[i]);
                    typeDict.Add(configId, infoList);
                }
                else
                {
                    typeDict[configId].Add(WidgetInfoList[i]);
                }
            }

            int count = 0;
            foreach (List<MapWidgetInfo> infolist in typeDict.Values)
            {
                // Every entry in a list shares one config id, so the first entry's config size
                // serves the whole batch.
                yield return MapWidgetFactory.Instance.CreateTotal(MapWidgetType.Building, BuildingContainer, infolist, BuildingManager.Instance.GetBuildingConfigByID(infolist[0].ConfigId).Size);
                count += infolist.Count;
            }

            int index = 0;

            foreach (Building building in BuildingManager.Instance.GetBuildingDict().Values)
            {
                building.OnStart();
                index++;
                // Yields a frame after every 30th OnStart to spread the work; with 65 buildings it
                // pauses after the 30th and the 60th.
                if (index % 30 == 0)
                {
                    yield return null;
                }
            }

            // Every building is placed and started: the clouds over the island open.
            if (GlobalConfig.isVisitModel)
            {
                VisitUIController.Instance.CloudAnim();
            }
            else
            {
                MainUIController.Instance.CloudAnim();
            }

            // The list is emptied before the broadcast, so listeners of "build_init_finish" see no
            // pending entries.
            BuildingManager.Instance.WidgetInfoList.Clear();
            EventNotificationCenter.GetInstance().Broadcast("build_init_finish");

            BuildingManager.Instance.Notify();
        }

        public void RefreshAreas()
        {
            GameObject go = mBehavior.GetCtrl("islandSlide");
            // Every active renderer under islandSlide is switched back on before the merged mesh
            // is rebuilt.
            Renderer[] rs = go.GetComponentsInChildren<Renderer>();
            foreach (Renderer r in rs)
            {
                r.enabled = true;
            }
            GameObject oldGo = GameObject.Find("islandSlideMesh");
            if (oldGo != null)
            {
                // Destroy only takes effect later in the frame, so deactivating first hides the
                // old merged mesh at once and keeps it out of further GameObject.Find lookups.
                oldGo.SetActive(false);
                GameObject.Destroy(oldGo);
            }
            DCM.DrawCallMinimizer dcm = go.AddComponent<DCM.DrawCallMinimizer>();
            // Each call adds a new DrawCallMinimizer and gives it the name that the lookup above
            // searches for on the next refresh.
            dcm.objectName = "islandSlideMesh";
            dcm.BuildImpl();
        }

        private void SetLoadProgress(float sliderValue)
        {
            // Either progress display, both of them or neither may exist; each one present
            // receives the same value with an empty string as its first argument.
            if (SysLoginManager.GetInstance() != null)
            {
                SysLoginManager.GetInstance().SetProgressValue(string.Empty, sliderValue);
            }
            if (LoadProgressController.GetInstance() != null)
            {
                LoadProgressController.GetInstance().SetProgressValue(string.Empty, sliderValue);
            }
        }

        public void OnStart()
        {
            BuildingManager.Instance.OnStart();
            GameObject lbcObj = EffectHelper.Create("BirdAnimation", gameObject.transform, 39);
            // Every call to OnStart adds another drag handler, and the sea light follows camera
            // drags from then on.
            MultiTouch.Instance.cameraMove.DragEventHandler += MoveSeaLight;
            StartCoroutine(_DelayOpenNoticePanel());
        }

        private void MoveSeaLight()
        {
            RaycastHit hit = MultiTouch.Instance.cameraMove.RayCenter("haishui");
            if (hit.collider != null)
            {
                // Follows the ray hit only in x and z and keeps the light at height 0; when
                // nothing is hit, the light stays where it was.
                SeaMoveLight.transform.position = new Vector3(hit.point.x, 0, hit.point.z);
            }
        }

        /// <summary>
        /// smogObj is one shared object, so a second call before the recycle task runs moves it to
        /// the new parent.
        /// </summary>
        public void ShowSmog(GameObject parent)
        {
            smogObj.SetActive(true);
            UIHelper.ResetTransform(smogObj, parent, true);
            // Schedules OnRecycle, which hides the smog and moves it back under BuildingContainer.
            CreateTimeTask(0, 0.5f, OnRecycle).Start();
        }

        private bool OnRecycle()
        {
            smogObj.SetActive(false);
            UIHelper.ResetTransform(smogObj, BuildingContainer, true);
            return false;
        }

        /// <summary>
        /// Stops whichever stage handles are set and empties WidgetInfoList, which discards every
        /// entry not yet created.
        /// </summary>
        public void StopInit()
        {
            if (createTypeCoroutine != null)
            {
                StopCoroutine(createTypeCoroutine);
                BuildingManager.Instance.WidgetInfoList.Clear();
            }
            if (initCoroutine != null)
            {
                StopCoroutine(initCoroutine);
                BuildingManager.Instance.WidgetInfoList.Clear();
            }
        }

        private IEnumerator _DelayOpenNoticePanel()
        {
            // Waits one second, then waits for any cloud animation to end plus 0.1 s more; no
            // notice opens during a guide, and one opens only when the stored shown-notice id
            // differs from the current one.
            yield return new WaitForSeconds(1);
            if (CloudAnimationController.Instance != null)
            {
                while (CloudAnimationController.Instance != null)
                {
                    yield return 0;
                }
                yield return new WaitForSeconds(0.1f);
            }
            if (GuideController.Instance.IsGuiding())
            {
                yield break;
            }
            if (SessionManager.GetInstance().GetHasShowNoticeId() != SessionManager.GetInstance().GetNoticeId())
            {
                NoticeController.Create();
            }
        }

        public override void OnDestroy()
        {
            Instance = null;
            base.OnDestroy();
            if (isAddListener)
            {
                // A new delegate for the same method and target compares equal, so this removes
                // the handler added in the constructor.
                EventNotificationCenter.GetInstance().RemoveListener("ui_init_over", new EventNotificationCenter.Callback(OnStart));
                isAddListener = false;
            }
            
        }
    }
}
