/*
 * Loads the time cost table on Manager_Init, grouping rows by cost type in file order, and answers
 * how much a remaining time costs. GetDiamondNumByTime scans a type's rows for the first inclusive
 * range that contains the time. GetCostByTime wraps that number as a cost of item 102. Clear drops
 * the singleton and the table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
    public class TimeCostManager : LMonoBehaviour
    {
        const string CONFIG_TIMRCOST_PATH = "GameConfigTimeCost";
        public static TimeCostManager Instance;

        Dictionary<TimeCostType, List<TimeCostConfig>> timeConfigDic = new Dictionary<TimeCostType, List<TimeCostConfig>>();

        public TimeCostManager(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;
            EventNotificationCenter.GetInstance().AddListener("Manager_Init", InitConfig);
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
        }

        void InitConfig()
        {
            JsonValue gameConfigTimeCost = BJUtility.LoadJsonConfig(CONFIG_TIMRCOST_PATH);
            JsonValue root = gameConfigTimeCost.Get("root");
            for (int i = 0, j = root.GetLength(); i < j; i++)
            {
                TimeCostConfig data = new TimeCostConfig();
                data.Load(root.Get(i));
                // A type's list is created the first time the type appears, so rows keep their
                // file order within each type.
                if (!timeConfigDic.ContainsKey(data.Type))
                {
                    timeConfigDic.Add(data.Type, new List<TimeCostConfig>());
                }
                timeConfigDic[data.Type].Add(data);
            }
        }

        public List<TimeCostConfig> GetTimeCostConfigByType(TimeCostType type)
        {
            List<TimeCostConfig> list = null;
            if (timeConfigDic.ContainsKey(type))
            {
                list = timeConfigDic[type];
            }
            else
            {
                // Unknown types are logged and return null, which GetDiamondNumByTime treats as no
                // cost.
                BJDebug.LogError(string.Format("GetTimeCostConfigByType Error Type{0}", type));
            }
            return list;
        }

        public int GetDiamondNumByTime(TimeCostType type, int countDown)
        {
            var configList = GetTimeCostConfigByType(type);
            if (configList != null && configList.Count > 0)
            {
                foreach (var data in configList)
                {
                    // Bounds are inclusive and the first match wins. With rows 0 to 60 costing 1
                    // and 61 to 300 costing 3, a countdown of 60 costs 1 and 61 costs 3.
                    if (countDown >= data.MinValue && countDown <= data.MaxValue)
                    {
                        return data.DiamondNum;
                    }
                }
            }
            // An unknown type, an empty list or no matching range gives 0.
            return 0;
        }

        public CostInfo GetCostByTime(TimeCostType type, int countDown)
        {
            var num = GetDiamondNumByTime(type, countDown);
            // A zero amount still yields a cost object holding 0 of item 102.
            return RuleInfo<CostInfo>.Create(KnapsackItem.Create(102, num));
        }

        void Clear()
        {
            Instance = null;
            timeConfigDic.Clear();
        }
    }
}
