/*
 * Manages fund activities: static fund levels from the fund config table, and the player's bought
 * funds with their claimed levels. Manager_Init loads the config and player info fills in bought
 * funds. Purchases or claims during play update the data and raise changeBuyEvent or
 * changeGetEvent for the rows on screen. Tips is true while any bought fund has a reached but
 * unclaimed level, and Refresh broadcasts it only when it changes.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using static SystemDelegate;

namespace Base
{
    /// <summary>
    /// 基金管理器
    /// </summary>
    public class FundManager : LMonoBehaviour, IActiveTips
    {

        private const string CONFIG_FUND_PATH = "GameConfigFund";
        public static FundManager Instance { get; private set; }

        /// <summary>
        /// Keyed by level alone, so GetConfig and GetRewardCommand look up a level without its
        /// activity.
        /// </summary>
        private Dictionary<int, FundConfig> fundDic = new Dictionary<int, FundConfig>();

        private Dictionary<int, FundData> fundDataDic = new Dictionary<int, FundData>();

        public bool Tips { get; private set; }


        public FundManager(LSharpBehavior behavior)
            : base(behavior)
        {
            Instance = this;
            EventNotificationCenter.GetInstance().AddListener("Manager_Init", InitConfig);
            EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", LoadNetInfo);
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
        }

        private void InitConfig()
        {
            ActivePlanManager.Instance.AddTips(this);
            var configJson = BJUtility.LoadJsonConfig(CONFIG_FUND_PATH).Get("root");
            FundConfig fundConfig = null;
            for (int i = 0, max = configJson.GetLength(); i < max; i++)
            {
                fundConfig = new FundConfig();
                fundConfig.Load(configJson.Get(i));
                fundDic[fundConfig.Level] = fundConfig;
            }
        }

        private void LoadNetInfo(JsonValue json)
        {
            FundData data = null;
            var fundJson = json.Get("activeInfo").Get("fundInfo");
            BJDebug.LogCG(this, JsonUtility.ToString(fundJson));
            for (int i = 0, max = fundJson.GetLength(); i < max; i++)
            {
                data = new FundData();
                data.Load(fundJson.Get(i));
                // Only bought funds are stored, so Contains doubles as the bought test.
                if (data.IsBuy)
                {
                    fundDataDic.Add(data.ActiveID, data);
                }
            }

            // Tips is set directly here without a broadcast. Refresh is the path that notifies.
            Tips = IsTip();
        }

        protected bool IsTip()
        {
            foreach (FundData data in fundDataDic.Values)
            {
                foreach (FundConfig item in GetFundConfig(data.ActiveID))
                {
                    // Example: a bought fund has levels 10 and 20, level 10 is claimed and the
                    // player is at 20. Level 20 is reached and unclaimed, so this returns true.
                    if (!ContainsGet(data.ActiveID, item.Level)
                        && PlayerLevelManager.Instance.GetCurrentLevel() >= item.Level)
                    {
                        return true;
                    }
                }

            }
            return false;
        }

        public void Refresh()
        {
            var isTip = IsTip();
            if (Tips != isTip)
            {
                Tips = isTip;
                // Sent with id 2 and only on a change, unlike the festival manager's per-event
                // broadcast.
                EventNotificationCenter.GetInstance().Broadcast<int, bool>("active_tip_notify", 2, Tips);
            }
        }

        public bool Contains(int activeID)
        {
            return fundDataDic.ContainsKey(activeID);
        }

        public bool ContainsGet(int activeID, int configLv)
        {
            // False for funds not bought, whatever level is asked.
            return Contains(activeID) && fundDataDic[activeID].Contains(configLv);
        }

        public IEnumerable<FundConfig> GetFundConfig(int activeID)
        {
            foreach (var item in fundDic.Values)
            {
                if (item.ActiveID == activeID)
                {
                    yield return item;
                }
            }
            yield break;
        }

        public FundConfig GetConfig(int configLv)
        {
            FundConfig path = null;
            if (fundDic.ContainsKey(configLv))
            {
                path = fundDic[configLv];
            }
            else
            {
                BJDebug.LogError(string.Format("GetConfig Error configLv:{0}", configLv));
            }
            return path;
        }

        #region Logic
        /// <summary>
        /// 购买成功，同时给用户添加一条fundData信息
        /// </summary>
        /// <param name="activeID"></param>
        public void BuySucess(int activeID)
        {
            // Repeated purchases of the same fund do nothing and raise no event.
            if (!Contains(activeID))
            {
                fundDataDic.Add(activeID, new FundData(activeID));
                if (changeBuyEvent != null)
                {
                    changeBuyEvent(activeID);
                }
            }
        }

        private void AddFundInfo(int activeID, int configID)
        {
            // A claim on an unrecorded fund also records the fund, which makes Contains true for
            // it afterwards.
            if (!Contains(activeID))
            {
                fundDataDic.Add(activeID, new FundData(activeID));
            }
            fundDataDic[activeID].Add(configID);
            if (changeGetEvent != null)
            {
                changeGetEvent(activeID, configID);
            }
        }

        public event IntDelegate changeBuyEvent;
        public event DoubleIntDelegate changeGetEvent;
        #endregion
        #region 清除
        private void Clear()
        {
            // Only listeners are removed. Stored configs and data stay in this object.
            Instance = null;
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Init", InitConfig);
            EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", LoadNetInfo);
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
        }
        #endregion

        #region 网络通信

        /// <summary>
        /// 领取奖励
        /// </summary>
        public void GetRewardCommand(int activeID, int configLv)
        {
            SocketNetCommand cmd = new SocketNetCommand((short)21966, delegate(JsonValue json)
            {
                // The shown reward is built from the local config's diamond item and added to the
                // reply as rewardInfo before RewardManager processes it. If the level has no
                // config, nothing is added.
                var config = GetConfig(configLv);
                if(config != null){
                    json.Add("rewardInfo", RuleInfo<RewardInfo>.Create (config.Item).ToJson());
                }

                this.GetSuccess(json);
                // The claim is recorded and rows are notified before Refresh recomputes Tips.
                AddFundInfo(activeID, configLv);
                Refresh();
            }, null);
            // Only the level goes to the server, and the send goes through SocketDelayManager
            // rather than SocketManager.
            cmd.AddField("level", configLv);
            SocketDelayManager.Instance.SendDelay(cmd, false);
        }

        private void GetSuccess(JsonValue json)
        {
            RewardManager.Instance.ProcessCurrency(json);
        }

        #endregion
    }
}
