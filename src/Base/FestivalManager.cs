/*
 * Owns all festival events: static entries from the festival config table keyed by event id, and
 * live per-event schedules from the server keyed by the same id. Manager_Init loads the config,
 * while player info at login and message 15 later deliver schedule data. Each schedule update
 * recomputes Tips and broadcasts active_tip_notify per event. Other code queries it for the active
 * event, its opening level and build reward state, and sends the three festival requests through
 * it. Callbacks run after the server reply has been passed to RewardManager. Manager_Clear drops
 * the singleton and the listeners it added.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace Base
{


    /// <summary>
    /// 节日活动管理器.
    /// </summary>
    public class FestivalManager : LMonoBehaviour,IActiveTips
    {

        private const string CONFIG_FESTIVAL_PATH = "GameConfigFestivalEvent";
        public static FestivalManager Instance { get; private set; }
        private Dictionary<int, FestivalConfig> festivalDic = new Dictionary<int, FestivalConfig>();

        /// <summary>
        /// Server schedules by event id. Each new message replaces the stored entry for that id.
        /// </summary>
        private Dictionary<int, FestivalData> festivalDataDic = new Dictionary<int, FestivalData>();

        public bool Tips { get; private set; }

        public FestivalManager(LSharpBehavior behavior):base(behavior)
        {
            Instance = this;
            EventNotificationCenter.GetInstance().AddListener("Manager_Init", InitConfig);
            EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", LoadNetInfo);
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);

            // Message 15 feeds LoadFestivalData directly with a single event's payload, the same
            // handler used for festivalEventInfo at login.
            MessageManager.Instance.AddListener(15, LoadFestivalData);
        }

        private void InitConfig()
        {
            ActivePlanManager.Instance.AddTips(this);
            var configJson = BJUtility.LoadJsonConfig(CONFIG_FESTIVAL_PATH).Get("root");
            FestivalConfig festivalConfig = null;
            for (int i = 0, max = configJson.GetLength(); i < max; i++)
            {
                festivalConfig = new FestivalConfig();
                festivalConfig.Load(configJson.Get(i));
                festivalDic[festivalConfig.ID] = festivalConfig;
            }

        }

        private void LoadNetInfo(JsonValue json)
        {
            BJDebug.LogCR(this, "Login：" + JsonUtility.ToString(json.Get("festivalEventInfo")));
            LoadFestivalData(json.Get("festivalEventInfo"));

        }

        private void LoadFestivalData(JsonValue json)
        {
            BJDebug.LogCG(this, JsonUtility.ToString(json));
            // A null payload leaves existing data and tips untouched.
            if(json.IsNull()){
                return;
            }
            FestivalData data = new FestivalData();
            data.Load(json);
            if (festivalDataDic.ContainsKey(data.ID))
            {
                festivalDataDic[data.ID] = data;
            }
            else {
                festivalDataDic.Add(data.ID, data);
            }
            Refresh();
        }

        /// <summary>
        /// Linear search over configs by first produced resource. Returns null if none match.
        /// </summary>
        public FestivalConfig GetConfigByRes(int id)
        {
            foreach (FestivalConfig config in festivalDic.Values)
            {
                if (config.GetFirstProduceRes() == id) {
                    return config;
                }
            }
            return null;
        }

        public IEnumerable<FestivalData> GetAllData() {
            foreach (FestivalData data in festivalDataDic.Values)
            {
                yield return data;
            }
        }

        public FestivalData GetData(int id)
        {
            return festivalDataDic.ContainsKey(id) ? festivalDataDic[id] : null;
        }

        /// <summary>
        /// True as soon as any schedule is stored, whether or not its time window is open.
        /// </summary>
        protected bool IsTip()
        {
            return festivalDataDic.Count>0;
        }
        /// <summary>
        /// True if any stored event is within its time window and the player has reached its
        /// opening level. Every entry is checked, with no early exit.
        /// </summary>
        public bool IsActive()
        {
            bool isActive = false;
            foreach (FestivalData festivalData in FestivalManager.Instance.GetAllData())
            {
                if (festivalData != null && festivalData.Enable && PlayerLevelManager.Instance.currentLevel >= festivalData.Config.OpenLevel)
                {
                    isActive = true;
                }
            }
            return isActive;
        }

        /// <summary>
        /// Opening level of the first enabled event in dictionary order, or 999 when none is
        /// enabled.
        /// </summary>
        public int GetUnlockLevel()
        {
            foreach (FestivalData festivalData in FestivalManager.Instance.GetAllData())
            {
                if (festivalData != null && festivalData.Enable) {
                    return festivalData.Config.OpenLevel;
                }
            }
            return 999;
        }

        /// <summary>
        /// Id of the first enabled event in dictionary order, or 0 when none is enabled.
        /// </summary>
        public int GetFirstFestivalId()
        {
            foreach (FestivalData festivalData in FestivalManager.Instance.GetAllData())
            {
                if (festivalData != null && festivalData.Enable)
                {
                    return festivalData.ID;
                }
            }
            return 0;
        }

        public void Refresh()
        {
            Tips = IsTip();
            foreach (FestivalData data in festivalDataDic.Values)
            {
                // One notification per stored event with its current enabled state, sent on every
                // update even if nothing changed.
                EventNotificationCenter.GetInstance().Broadcast("active_tip_notify", data.ID, data.Enable);
            }
        }

        /// <summary>
        /// Returns null and logs an error for an unknown id. FestivalData.Config depends on the
        /// null result.
        /// </summary>
        public FestivalConfig GetConfig(int configId)
        {
            FestivalConfig path = null;
            if (festivalDic.ContainsKey(configId))
            {
                path = festivalDic[configId];
            }
            else
            {
                BJDebug.LogError(string.Format("GetConfig Error configLv:{0}", configId));
            }
            return path;
        }

        /// <summary>
        /// Returns true when the event is unknown, or when built plus stored count reaches the
        /// level's building limit for every build reward. It stops at the first reward below the
        /// limit. Example: 1 built, 0 stored and a limit of 2 gives false.
        /// </summary>
        public bool HasActiveReward(int eventId)
        {
            var hasReward = true;
            var data = GetData(eventId);
            if (data != null)
            {
                int buildNum, storeNum, levelLimit;
                foreach (KnapsackItem item in data.Config.Reward.GetBuildItems())
                {
                    buildNum = BuildingManager.Instance.GetBuildingsByConfigId(item.GetItemType()).Count;
                    storeNum = BuildingManager.Instance.GetCollectNumByConfigId(item.GetItemType());
                    levelLimit = PlayerLevelManager.Instance.currentConfig.GetBuildLimitCountById(item.GetItemType());
                    hasReward = (buildNum + storeNum) >= levelLimit;
                    if (!hasReward)
                    {
                        break;
                    }
                }
            }

            return hasReward;
        }

        public void GetKnapCommand(int eventId, int knapId, Action<int,int> onSucess)
        {
            // Request 23101 claims an item of type knapId for the event. On reply, currencies are
            // processed before the callback gets the same ids back.
            SocketNetCommand cmd = new SocketNetCommand((short)23101, delegate(JsonValue json)
            { 
                RewardManager.Instance.ProcessCurrency(json);
                if (onSucess != null)
                {
                    onSucess(eventId, knapId);
                }
            }, null);
            cmd.AddField("eventId", eventId);
            cmd.AddField("type", knapId);
            SocketManager.GetInstance().Send(cmd);
        }

        public void GetBuildCommand(int eventId, Action onSucess)
        {
            SocketNetCommand cmd = new SocketNetCommand((short)23102, delegate(JsonValue json)
            {
                RewardManager.Instance.ProcessCurrency(json);
                // Build rewards arrive in updateInfo. They are turned into a RewardInfo and
                // processed separately from the top-level currencies.
                if (json.HasKey("updateInfo")) {
                    var updateInfo = new RewardInfo();
                    updateInfo.InitBuildInfo(json.Get("updateInfo"));
                    RewardManager.Instance.ProcessCurrency(updateInfo);
                }
                if (onSucess != null)
                {
                    onSucess();
                }
            }, null);
            cmd.AddField("eventId", eventId);
            SocketManager.GetInstance().Send(cmd);
        }

        /// <summary>
        /// Request 23103 exchanges count times into the target type. Currencies are processed
        /// before onSucess runs.
        /// </summary>
        public void ExchangeCommand(int eventId, int type, int count, Action onSucess) { 
            SocketNetCommand cmd = new SocketNetCommand((short)23103, delegate(JsonValue json)
            {
                RewardManager.Instance.ProcessCurrency(json);
                if (onSucess != null)
                {
                    onSucess();
                }
            }, null);
            cmd.AddField("type", type);
            cmd.AddField("eventId", eventId);
            cmd.AddField("count", count);

            SocketManager.GetInstance().Send(cmd);
        }


        private void Clear()
        {
            // Clearing Instance makes later FestivalManager.Instance reads return null until a new
            // manager is constructed.
            Instance = null;
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Init", InitConfig);
            EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", LoadNetInfo);
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);

            MessageManager.Instance.RemoveListener(15, LoadFestivalData);
        }
    }
}
