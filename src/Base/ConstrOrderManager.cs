/*
 * Builds construction orders as JSON from the GameConfigConstructionOrder table and game config
 * values. NewTaskInfo picks order rows whose level range covers the player's level and rolls a
 * quantity for each into the cost. It derives the reward from ResourcesManager, scales it by
 * landBuildRate, and adds an extra chosen by the experience-based destination. TaskInfoList fills
 * the free order slots with such tasks. Init must run on Manager_Init first, because the lists it
 * fills are read without checks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Base
{
    public class ConstrOrderManager : LMonoBehaviour
    {
        private const string Config_Path = "GameConfigConstructionOrder";

        private const int DST_ID_MAX = 8;
        private const int COST_NUM_MAX = 4;

        public static ConstrOrderManager Instance ;

        private float _buildOrderAddEnvRate;
        private float _coinReduceRate;
        private float _landBuildRate;

        public ConstrOrderManager(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;

            EventNotificationCenter.GetInstance().AddListener("Manager_Init", Init);
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
        }

        private float buildOrderAddEnvRate
        {
            get
            {
                // A cached value at or below Epsilon counts as not loaded, so a configured zero is
                // read again on every access.
                if (_buildOrderAddEnvRate <= Mathf.Epsilon)
                {
                    _buildOrderAddEnvRate = GameConfigValuesManager.Instance.GetFloatValue("buildOrderAddEnvRate");
                }
                return _buildOrderAddEnvRate;
            }
        }

        private float coinReduceRate
        {
            get
            {
                if (_coinReduceRate <= Mathf.Epsilon)
                {
                    _coinReduceRate = GameConfigValuesManager.Instance.GetFloatValue("coinReduceRate");
                }
                return _coinReduceRate;
            }
        }

        private float landBuildRate
        {
            get
            {
                if (_landBuildRate <= Mathf.Epsilon)
                {
                    _landBuildRate = GameConfigValuesManager.Instance.GetFloatValue("landBuildRate");
                }
                return _landBuildRate;
            }
        }

        private List<CentreOrderConfig> configList = new List<CentreOrderConfig>();
        private List<int> cdList = new List<int>();
        private List<int> numList = new List<int>(); 

        private void Init()
        {
            JsonValue json = BJUtility.LoadJsonConfig(Config_Path).Get("root");
            for (int i = 0; i < json.GetLength(); i++)
            {
                CentreOrderConfig config = new CentreOrderConfig(json.Get(i));
                configList.Add(config);
            }

            // OrderTime feeds GetCdByTimes and OrderNum feeds GetNumMaxByLevel.
            JsonUtility.CopyJsonToIntList(GameConfigValuesManager.Instance.GetValue("OrderTime"), cdList);
            JsonUtility.CopyJsonToIntList(GameConfigValuesManager.Instance.GetValue("OrderNum"), numList);
        }

        private void Clear()
        {
            Instance = null;
            configList.Clear();

            EventNotificationCenter.GetInstance().RemoveListener("Manager_Init", Init);
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
        }

        private List<CentreOrderConfig> GetOrdersByLevel(int level)
        {
            List<CentreOrderConfig> list = configList.FindAll(c =>
           {
               return c.MinLv <= level && c.MaxLv >= level;
           });

            // Random.Range on ints excludes the upper bound, so the +1 lets the maximum count be
            // drawn. The count is then capped at the number of matching rows. Example: a maximum
            // of 3 with two matching rows draws 1 to 3 and keeps at most 2.
            int num = UnityEngine.Random.Range(1, GetNumMaxByLevel(level) + 1);
            num = Mathf.Min(num, list.Count);

            return RollHelper.Roll(list, num);
        }

        public JsonValue NewTaskInfo(int id,int exp,int times)
        {
            PlayerLevelConfig playerConfig = PlayerLevelManager.Instance.GetPlayerLvConfigByExp(exp);
            var list = GetOrdersByLevel(playerConfig.Level);

            CostInfo costInfo = new CostInfo();

            for (int i = 0; i < list.Count; i++)
            {
                CentreOrderConfig config = list[i];
                ResourcesConfig resConfig = ResourcesManager.Instance.GetResourcesConfigById(config.ResourceID);

                // The +1 includes MaxNum in the draw, for the same reason as in GetOrdersByLevel.
                int num = UnityEngine.Random.Range(config.MinNum, config.MaxNum + 1);
                costInfo.AddItem(KnapsackItem.Create(config.ResourceID, num));
            }

            KnapsackItemsReward reward = ResourcesManager.Instance.GetItemsReward(costInfo.GetItems());
            float coin = UnityEngine.Random.Range(reward.CoinMin, reward.CoinMax);
            float exper = UnityEngine.Random.Range(reward.ExpMin, reward.ExpMax);

            RewardInfo rewardInfo = new RewardInfo();
            // Both rewards are floored after scaling and never drop below 1. Example: a roll of
            // 123.7 at rate 0.5 gives 61.85, which floors to 61.
            rewardInfo.AddItem(KnapsackItem.Create(101, Mathf.Max(1, Mathf.FloorToInt(coin * landBuildRate))));
            rewardInfo.AddItem(KnapsackItem.Create(100003, Mathf.Max(1, Mathf.FloorToInt(exper * landBuildRate))));

            int addEnv = 0;
            CentreOrderDstConfig dstConfig = ConstrOrderDstManager.Instance.GetDstByExp(exp);
            switch (dstConfig.Type)
            {
                case OrderDstType.Normal:
                    break;
                case OrderDstType.Env:
                    // This passes the amount of item 101 just added, already scaled by
                    // landBuildRate.
                    addEnv = ConstrOrderEnvManager.Instance.GetEnvByCoin(rewardInfo.GetItem(101).GetNum());
                    break;
                case OrderDstType.Warehouse:
                case OrderDstType.Exchange:
                    // The extra item is granted when the roll falls below rate. One entry of Res
                    // is then picked uniformly and added with count 1.
                    float r = UnityEngine.Random.Range(0f, 1f);
                    if (r < dstConfig.rate)
                    {
                        int resId = dstConfig.Res[UnityEngine.Random.Range(0, dstConfig.Res.Count)];
                        rewardInfo.AddItem(KnapsackItem.Create(resId, 1));
                    }
                    break; 
            }

            JsonValue json = new JsonValue();
            json.Add("id",id);
            json.Add("costInfo",costInfo.ToJson());
            json.Add("rewardInfo",rewardInfo.ToJson());

            json.Add("dstId", dstConfig.ID);
            json.Add("addEnv", addEnv);
            json.Add("times", times);

            return json;
        }

        public JsonValue TaskInfoList(List<ConstrCentreOrderInfo> nowList,int exp)
        {
            int num = PlayerLevelManager.Instance.GetPlayerLvConfigByExp(exp).OrderNum;
            JsonValue json = JsonValue.Array();
            for (int i = 0; i < num; i++)
            {
                // Slots below nowList.Count are taken, so only the remaining ones get new tasks,
                // with ids i + 1 and times 0. Example: OrderNum 5 with two current orders gives
                // tasks 3, 4 and 5. An existing list at or above OrderNum yields an empty array.
                if (i < nowList.Count)
                {
                    continue;
                }
                JsonValue item = NewTaskInfo(i + 1, exp,0);
                json.Add(item);
            }

            return json;
        }

        public long GetCdByTimes(int times)
        {
            // times is 1-based and clamped to the last entry. Example: with OrderTime [60, 120,
            // 300], times 1 gives 60 and times 5 gives 300. times 0 or below indexes -1 and
            // throws.
            return cdList[Mathf.Min(cdList.Count - 1, times - 1)];
        }

        private int GetNumMaxByLevel(int level)
        {
            // num defaults to 1 when no entry matches. Every entry at or above level overwrites
            // num, so the last match wins. Example: with OrderNum [5, 10, 20], level 7 matches
            // indexes 1 and 2 and gives 3, while level 25 gives 1.
            int num = 1;
            for (int i = 0; i < numList.Count; i++)
            {
                if (level <= numList[i])
                {
                    num = (i + 1);
                }
            }

            return num;
        }
    }
}
