/*
 * Keeps the land-unlock area configs and the player's per-area state, and links them to the
 * AreaController objects in the scene. Configs load on Manager_Init. Each fetch_player_info or
 * fetch_visit_info response builds one AreaInfo per configured area, then applies the server's
 * area list. Controllers register through AddAreaController. Once MapNodeManager exists, this
 * class hooks into its tap and unlock checks, so taps on locked map nodes go to the area
 * controller that owns them.
 */
using System.Collections;
using System.Collections.Generic;
using Base;

namespace Base
{
    public class LandUnlockManager : LMonoBehaviour
    {
        const string CONFIG_LANDUNLOCK_PATH = "GameConfigLandUnlock";

        public static LandUnlockManager Instance;

        /// <summary>
        /// Area configs by AreaID, read once from the GameConfigLandUnlock table.
        /// </summary>
        public Dictionary<int, AreaConfig> LockAreaConfigDict = new Dictionary<int, AreaConfig>();

        /// <summary>
        /// Per-player area state by area id. It is filled by LoadNetInfo and emptied when player or
        /// visit info is cleared.
        /// </summary>
        public Dictionary<int, AreaInfo> AreaInfoDict = new Dictionary<int, AreaInfo>();

        private Dictionary<int, AreaController> areaControllerDict = new Dictionary<int, AreaController>();

        public LandUnlockManager(LSharpBehavior behavior)
            : base(behavior)
		{
            Instance = this;

            EventNotificationCenter.GetInstance().AddListener("Manager_Init", InitConfig);
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);

            EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", LoadNetInfo);
            EventNotificationCenter.GetInstance().AddListener("player_info_clear", ClearPlayerInfo);

            EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_visit_info", LoadNetInfo);
            EventNotificationCenter.GetInstance().AddListener("visit_info_clear", ClearPlayerInfo);

            // MapNodeManager may not exist yet, so hooking into it is put off to a coroutine.
            NetHeartBeatManager.Instance.StartCoroutine(AddDelegate());
		}

        void InitConfig()
        {
            JsonValue json = BJUtility.LoadJsonConfig(CONFIG_LANDUNLOCK_PATH);
            JsonValue jsonList = json.Get("root");
            for (int i = 0, l = jsonList.GetLength(); i < l; i++)
            {
                AreaConfig config = new AreaConfig(jsonList.Get(i));
                // Dictionary.Add throws on a duplicate AreaID, and it also throws if InitConfig
                // runs twice without Clear.
                LockAreaConfigDict.Add(config.AreaID, config);
            }
        }

        private void Clear()
        {
            // Also drops the static Instance and removes every listener, including this one, so a
            // new manager has to be built afterwards.
            Instance = null;
            ClearPlayerInfo();
            LockAreaConfigDict.Clear();

            EventNotificationCenter.GetInstance().RemoveListener("Manager_Init", InitConfig);

            EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", LoadNetInfo);
            EventNotificationCenter.GetInstance().RemoveListener("player_info_clear", ClearPlayerInfo);

            EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_visit_info", LoadNetInfo);
            EventNotificationCenter.GetInstance().RemoveListener("visit_info_clear", ClearPlayerInfo);


            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
        }

        void LoadNetInfo(JsonValue json)
        {
            // Every configured area starts with a default AreaInfo. The dictionary must be empty
            // here, because Add throws on a key that already exists, so a clear event has to come
            // before each new fetch.
            foreach (var item in LockAreaConfigDict.Keys)
            {
                AreaInfoDict.Add(item, new AreaInfo(item));
            }

            JsonValue jsonList = json.Get("areaInfo");
            for (int i = 0, l = jsonList.GetLength(); i < l; i++)
            {
                // Each area id in the server list must already be a configured area, or the
                // indexer throws KeyNotFoundException.
                AreaInfoDict[jsonList.Get(i).Get("areaId").GetInt()].Refresh(jsonList.Get(i));
            }
        }

        void ClearPlayerInfo()
        {
            AreaInfoDict.Clear();
            areaControllerDict.Clear();
        }

        IEnumerator AddDelegate()
        {
            while(MapNodeManager.Instance==null)
            {
                // Yields once per frame until MapNodeManager.Instance is set, then subscribes a
                // single time.
                yield return 1;
            }
            MapNodeManager.Instance.OnItemTapEvent += OnMapNodeTap;
            MapNodeManager.Instance.IsUnlock += IsUnlock;
        }

        void OnMapNodeTap(MapNodeItem item)
        {
            // Taps on unlocked nodes are ignored here. A locked node is sent to its area's
            // controller with a null gesture.
            if(!Instance.IsUnlock(item.FieldId))
            {
                AreaController controller = Instance.GetController(item.FieldId);
                if (controller != null)
                {
                    controller.OnTap(null);
                }
            }
        }

        /// <summary>
        /// 地块区域初始化注册
        /// </summary>
        public void AddAreaController(AreaController controller)
        {
            // Add throws if a second controller registers for the same AreaID before
            // ClearPlayerInfo runs.
            areaControllerDict.Add(controller.Config.AreaID, controller);
        }

        public void RefreshAreaMesh()
        {
            // Runs PreRefresh on every controller before any PostRefresh, so each post step sees
            // all pre steps already done.
            foreach (var controller in areaControllerDict.Values)
            {
                controller.PreRefresh();
            }
            foreach (var controller in areaControllerDict.Values)
            {
                controller.PostRefresh();
            }
            
        }  

        public AreaController GetController(int areaId)
        {
            if (areaControllerDict.ContainsKey(areaId))
            {
                return areaControllerDict[areaId];
            }
            return null;
        }

        public AreaConfig GetAreaConfig(int id)
        {
            // Throws KeyNotFoundException for an id that is not in the config table.
            return LockAreaConfigDict[id];
        }

        public bool IsUnlock(int id)
        {
            AreaInfo info = GetAreaInfo(id);
            // An area with no AreaInfo counts as unlocked. Before any player info loads,
            // IsUnlock(5) returns true.
            return info == null || info.IsUnlock;
        }

        public AreaInfo GetAreaInfo(int id)
        {
            AreaInfo info = null;
            if(AreaInfoDict.ContainsKey(id))
            {
                info = AreaInfoDict[id];
            }
            return info;
        }

        public void ClearObstacle(int areaId, int obstacleId)
        {
            // GetAreaInfo returns null for an unknown area, so this needs the area's info to be
            // loaded first.
            GetAreaInfo(areaId).ClearObstacle(obstacleId);
        }
    }
}
