/*
 * Holds the role work table: RoleWorkConfig parses one row, and RoleWorkManager loads the rows by
 * id when "Manager_Init" fires. The manager then answers lookups by id or by building. For one
 * role, GetTaskInfoListJson builds a JSON array of its works. It reuses a stored RoleWorkInfo's
 * JSON when one exists and is unused, and otherwise generates a fresh entry whose reward
 * CreateRoleWorkJson rolls randomly. "Manager_Clear" empties the table, drops Instance and
 * unregisters the listeners.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Base
{
    public class RoleWorkConfig
    {

        public RoleWorkConfig() { }

        public void Load(JsonValue json)
        {
            ID = json.Get("id").GetInt();
            LimitTime = json.Get("limitTime").GetInt();
            BuildID = json.Get("buildid").GetInt();
			// A BuildID of 0 from "buildid" falls back to the "buildId" key, so rows may use
			// either spelling.
			if (BuildID == 0)
				BuildID = json.Get("buildId").GetInt();
            Level = json.Get("level").GetInt();
            AniName = json.Get("aniName").GetString();
            Cost = new CostInfo();
            // costInfo holds a JSON string that is parsed before CostInfo reads it.
            Cost.InitInfo(JsonUtility.ToObjectFromJS(json.Get("costInfo").GetString()));
            DropID = json.Get("dropId").GetInt();
            ExpRate = json.Get("expRate").GetFloat();
            CoinRate = json.Get("coinRate").GetFloat();
        }

        public int ID { get; private set; }
        public int BuildID { get; private set; }
        public int Level { get; private set; }
        public int LimitTime { get; private set; }
        public string AniName { get; private set; }
        public int DropID { get; private set; }
        public CostInfo Cost { get; private set; }
        public float ExpRate { get; private set; }
        public float CoinRate { get; private set; }

    }

    public class RoleWorkManager : LMonoBehaviour
    {
        private const string CONFIG_BUILDING_PATH = "GameConfigRoleWork";
        private Dictionary<int, RoleWorkConfig> roleWorkDic = new Dictionary<int, RoleWorkConfig>();
        public static RoleWorkManager Instance;
        private int roleWorkRewardAddRate;
        public RoleWorkManager(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;
            EventNotificationCenter.GetInstance().AddListener("Manager_Init", InitConfig);
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
        }

        private void InitConfig()
        {
            JsonValue json = BJUtility.LoadJsonConfig(CONFIG_BUILDING_PATH).Get("root");
            for (int i = 0; i < json.GetLength(); i++)
            {
                RoleWorkConfig roleWorkConfig = new RoleWorkConfig();
                roleWorkConfig.Load(json.Get(i));
                // Indexer assignment: a later row with the same id replaces the earlier one rather
                // than throwing.
                roleWorkDic[roleWorkConfig.ID] = roleWorkConfig;
            }
            roleWorkRewardAddRate = GameConfigValuesManager.Instance.GetIntValue("RoleRewardAddRate");
        }

        public RoleWorkConfig GetConfig(int jobID)
        {
            RoleWorkConfig roleWorkConfig = null;
            if (roleWorkDic.ContainsKey(jobID))
            {
                roleWorkConfig = roleWorkDic[jobID];
            }
            else
            {
                // Unknown ids are logged and return null.
                BJDebug.LogCR(this, string.Format("GetConfig Error ID{0} ", jobID));
            }
            return roleWorkConfig;
        }

        public List<RoleWorkConfig> GetConfigByBuildID(int buildID)
        {
            List<RoleWorkConfig> list = new List<RoleWorkConfig>();
            foreach(RoleWorkConfig roleWorkConfig in roleWorkDic.Values)
            {
                if (roleWorkConfig.BuildID == buildID)
                {
                    list.Add(roleWorkConfig);
                }
            }

            // Ascending by Level; List.Sort is unstable, so works with equal levels have no fixed
            // order.
            list.Sort((RoleWorkConfig x, RoleWorkConfig y) => { return x.Level.CompareTo(y.Level); });

            return list;
        }

        private void Clear()
        {
            Instance = null;
            roleWorkDic.Clear();
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Init", InitConfig);
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
        }

        public JsonValue GetTaskInfoListJson(RoleBuildingData roleData)
        {
            List<RoleWorkConfig> workConfigs = GetConfigByBuildID(roleData.ConfigId);
            JsonValue info = JsonValue.Array();
            for (int i = 0; i < workConfigs.Count; i++)
            {
                RoleWorkInfo roleWorkInfo = roleData.GetRoleWorkInfo(workConfigs[i].ID);
                // A work with no stored info, or whose stored info is used, gets a new entry, but
                // only once the role's level reaches the work's level; e.g. a level 3 work is
                // skipped for a level 2 role. An unused stored info is sent as it is.
                if (roleWorkInfo == null || roleWorkInfo.IsUsed)
                {
                    if(workConfigs[i].Level > roleData.Level)
                    {
                        continue;
                    }
                    // The carried AddRate is 0 when no info exists yet.
                    info.Add(CreateRoleWorkJson(workConfigs[i], roleWorkInfo == null ? 0 : roleWorkInfo.AddRate));
                }
                else
                {
                    info.Add(roleWorkInfo.ToJson());
                }
            }
            return info;
        }

        private JsonValue CreateRoleWorkJson(RoleWorkConfig workConfig, int rate)
        {
            JsonValue info = new JsonValue();
            info.Add("workId", workConfig.ID);
            info.Add("costInfo", workConfig.Cost.ToJson());

			ResourcesConfig resConfig;
            float exp = 0;
            float coin = 0;
            RewardInfo reward = new RewardInfo();
            for (int i = 0; i < workConfig.Cost.GetItems().Count; i++)
            {
                KnapsackItem k = workConfig.Cost.GetItems()[i];
                resConfig = ResourcesManager.Instance.GetResourcesConfigById(k.GetItemType());
                // Unity's integer Random.Range excludes its max, so the +1 makes ExpMax and
                // PriceMax reachable; exp and coin get one roll each per cost item.
                exp += UnityEngine.Random.Range(resConfig.ExpMin, resConfig.ExpMax + 1);
                coin += UnityEngine.Random.Range(resConfig.PriceMin, resConfig.PriceMax + 1);
            }
            DropConfig dropConfig = DropManager.Instance.GetConfig(workConfig.DropID);
            reward = dropConfig.CertainDropReward(PlayerLevelManager.Instance.currentLevel);
            // Drop roll: with rate 10 and ProBabilityDropRate 20, a roll below 30 out of
            // DROP_RATE_MAX adds the probability drop.
            bool isDrop = UnityEngine.Random.Range(0, DropManager.Instance.DROP_RATE_MAX) < rate + dropConfig.ProBabilityDropRate;
            
            if (isDrop)
            {
                // A successful drop resets the stored rate to 0; a miss raises it by
                // roleWorkRewardAddRate, e.g. 10 with an add rate of 5 stores 15.
                info.Add("addRate", 0);
                RewardInfo item = dropConfig.ProbabilityDrop(PlayerLevelManager.Instance.currentLevel);
                for (int i = 0; i < item.GetItems().Count; i++)
                {
                    reward.AddItem(item.GetItems()[i]);
                }
            }
            else
            {
                info.Add("addRate", rate + roleWorkRewardAddRate);
            }

            PlayerLevelConfig levelConfig = PlayerLevelManager.Instance.currentConfig;
            // Both bonuses scale the level config's WorkExp, by ExpRate and CoinRate respectively;
            // e.g. WorkExp 100 and ExpRate 1.5 add 150.
            float dropExp = levelConfig.WorkExp * workConfig.ExpRate;
            exp += dropExp;

            float dropCoin = levelConfig.WorkExp * workConfig.CoinRate;
            coin += dropCoin;
            Debug.LogWarning(string.Format("Exp : {0}, Coin : {1}", exp, coin));

            // Totals are floored: 150.9 exp becomes 150 of type 100003, and the coin total goes in
            // as type 101.
            reward.AddItem(KnapsackItem.Create(100003, Mathf.FloorToInt(exp)));
            reward.AddItem(KnapsackItem.Create(101, Mathf.FloorToInt(coin)));

            info.Add("rewardInfo", reward.ToJson());

            return info;
        }
    }
}
