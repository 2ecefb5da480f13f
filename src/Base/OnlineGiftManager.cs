/*
 * Keeps the online-reward configuration and the player's current online-reward state. Events drive
 * it: Manager_Init loads the config table keyed by id, fetch_player_info loads the state from the
 * player info, across_day restarts at reward 1 with a fresh countdown, and Manager_Clear empties
 * the table and unregisters every listener. OnGetReward sends socket command 22004. Its success or
 * failure reply reloads the state and refreshes the gift item and panel when they exist.
 */
using System;
using System.Collections.Generic;

namespace Base
{
    public class OnlineGiftManager : LMonoBehaviour
    {
        private const String Config_Path = "GameConfigOnlineReward";
        public static OnlineGiftManager Instance;

        /// <summary>
        /// Filled by Init from the config rows; Dictionary.Add throws if two rows share an id.
        /// </summary>
        private Dictionary<int, OnlineGiftConfig> onlineGiftCfgDic = new Dictionary<int, OnlineGiftConfig>();

        private OnlineGiftData onlineGiftData = new OnlineGiftData();

        /// <summary>
        /// Where reward currency effects are anchored; it starts as this object's transform and is
        /// replaced on each OnGetReward call.
        /// </summary>
        private UnityEngine.Transform anchor;

        public OnlineGiftManager(LSharpBehavior behavior)
            : base(behavior)
        {
            Instance = this;

            anchor = transform;

            EventNotificationCenter.GetInstance().AddListener("Manager_Init", Init);
            EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", StartListen);
            EventNotificationCenter.GetInstance().AddListener("across_day", RefrashNextDay);
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
        }

        private void Init()
        {
            JsonValue jsonObject = BJUtility.LoadJsonConfig(Config_Path);
            // Config rows sit under the root array; each becomes one OnlineGiftConfig keyed by its
            // Id.
            JsonValue jsonArr = jsonObject.Get("root");
            for (int i = 0; i < jsonArr.GetLength(); i++)
            {
                OnlineGiftConfig cfg = new OnlineGiftConfig();
                cfg.Load(jsonArr.Get(i));
                onlineGiftCfgDic.Add(cfg.Id, cfg);
            }
        }
        private void StartListen(JsonValue json)
        {
            // In the player info payload, the reward state is nested under
            // activeInfo.onlineRewardInfo.
            JsonValue reward = json.Get("activeInfo").Get("onlineRewardInfo");
            onlineGiftData.Load(reward);
        }
        public void RefrashData(JsonValue json)
        {
            onlineGiftData.Load(json);

        }

        public OnlineGiftData GetOnlineGiftData()
        {
            return onlineGiftData;
        }

        public OnlineGiftConfig GetGiftConfigById(int id)
        {
            OnlineGiftConfig cfg;
            onlineGiftCfgDic.TryGetValue(id, out cfg);
            return cfg;
        }

        public void RefrashNextDay()
        {
            // Day rollover restarts at reward id 1, and the next reward time is now plus that
            // reward's Cd. For example, current time 1000 and Cd 300 give nextRewardTime 1300, and
            // the stored online time drops to 0.
            OnlineGiftConfig cfg = GetGiftConfigById(1);
            JsonValue json = new JsonValue();
            json.Add("nextId", cfg.Id);
            json.Add("nextRewardTime", GameManager.GetInstance().GetCurrentTime() + cfg.Cd);

            SessionManager.GetInstance().SetOnlineTime(0);
            SessionManager.GetInstance().Save();
            onlineGiftData.Load(json);

            if (OnlineGiftItem.Instance != null)
            {
                OnlineGiftItem.Instance.CheckOnlineGift();
            }
            if (OnlineGiftController.Instance != null)
            {
                OnlineGiftController.Instance.Init();
            }
        }

        public void OnGetReward(int id, UnityEngine.Transform trans)
        {
            // Stored so that OnSuecced can anchor the currency effects at the object the player
            // clicked.
            anchor = trans;
            SocketNetCommand cmd = new SocketNetCommand((short)22004, OnSuecced, OnFail);
            cmd.AddField("id", id);
            cmd.AddField("operaTime", GameManager.GetInstance().GetCurrentTime());
            // The reply arrives in OnSuecced or OnFail.
            SocketDelayManager.Instance.SendDelay(cmd, false);

        }

        private void OnSuecced(JsonValue json)
        {
            SessionManager.GetInstance().SetOnlineTime(0);
            SessionManager.GetInstance().Save();
            // The reply's onlineRewardInfo replaces the local state before the gift item re-checks
            // it and the currency is processed.
            Instance.RefrashData(json.Get("onlineRewardInfo"));
            if (OnlineGiftItem.Instance != null)
            {

                OnlineGiftItem.Instance.CheckOnlineGift();
            }
            RewardManager.Instance.ProcessCurrency(json, anchor, null);
            if (OnlineGiftController.Instance != null)
            {
                OnlineGiftController.Instance.OnEnd();
            }
        }
        private void OnFail(JsonValue json)
        {
            // Only status code 1048 is handled: the state is reloaded from the reply and the views
            // are refreshed. Any other failure code changes nothing here.
            if (json.Get("sc").GetInt() == 1048)
            {
                Instance.RefrashData(json.Get("onlineRewardInfo"));
                if (OnlineGiftItem.Instance != null)
                {
                    OnlineGiftItem.Instance.CheckOnlineGift();
                }
                if (OnlineGiftController.Instance != null)
                {
                    OnlineGiftController.Instance.Init();
                }
            }
        }

        public int GetNextRewardId(int id)
        {
            // Returns id + 1 only if a config with that id exists, otherwise -1. With ids 1, 2 and
            // 3, id 2 gives 3 and id 3 gives -1.
            int nextId = id + 1;
            foreach (int configId in onlineGiftCfgDic.Keys)
            {
                if (configId == nextId)
                {
                    return configId;
                }
            }
            return -1;
        }

        private void Clear()
        {
            // Clear also unregisters itself, so after one clear the manager reacts to none of its
            // four events.
            Instance = null;
            onlineGiftCfgDic.Clear();

            EventNotificationCenter.GetInstance().RemoveListener("Manager_Init", Init);
            EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", StartListen);
            EventNotificationCenter.GetInstance().RemoveListener("across_day", RefrashNextDay);
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
        }
    }
}
