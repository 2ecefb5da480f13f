/*
 * Loads drop configs by ID on Manager_Init and answers lookups on them: by ID, by type sorted by
 * WorthMin, and which worth band a value falls in. Manager_Clear drops the configs and both
 * listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
    public class DropManager : LMonoBehaviour
    {
        private const string CONFIG_BUILDING_PATH = "GameConfigDrop";
        public static DropManager Instance ;
        //掉落浮动数值
        public int DROP_RATE_MAX;

        private readonly Dictionary<int, DropConfig> dropDic = new Dictionary<int, DropConfig>();  
        //掉落产生几率
        private Dictionary<int, int> dropProbability = new Dictionary<int, int>();

        public DropManager(LSharpBehavior behavior) : base(behavior)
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
                DropConfig config = new DropConfig();
                config.Load(json.Get(i));
                // A later row with the same ID replaces the earlier one.
                dropDic[config.ID] = config;
            }
            
            DROP_RATE_MAX = GameConfigValuesManager.Instance.GetIntValue("DropRateMax");
        }

        public DropConfig GetConfig(int id)
        {
            DropConfig config=null;
            if (dropDic.ContainsKey(id))
            {
                config = dropDic[id];
            }
            else
            {
                // A missing ID is logged and returns null, so callers must check the result.
                BJDebug.LogCR(this, String.Format("GetConfig Error ID:{0}", id));
            }
            return config;

        }

        public int GetIndex(int value, int type)
        {
            List<int> ints= GetWorhMinByType(type);

            // The scan runs from the highest WorthMin down and returns the index of the largest
            // one not above value. It returns -1 when value is below all of them or the type has
            // no rows. Example: with WorthMin 0, 100 and 500, a value of 250 gives 1. The index
            // follows the same ascending WorthMin order as GetConfigsByType.
            for(int i= ints.Count - 1; i > -1; i--)
            {
                if (value >= ints[i])
                {
                    return i;
                }
            }
            return -1;
        }

        public List<int> GetWorhMinByType(int type)
        {
            List<int> ints = new List<int>();
            foreach(DropConfig config in dropDic.Values)
            {
                if (config.Type== type)
                {
                    ints.Add(config.WorthMin);
                }
            }
            ints.Sort();
            return ints;
        }

        public List<DropConfig> GetConfigsByType(int type)
        {
            List<DropConfig> configs = new List<DropConfig>(); 
            foreach(DropConfig config in dropDic.Values)
            {
                if (config.Type == type)
                {
                    configs.Add(config);
                }
            }

            configs.Sort((x, y) =>
            {
                return x.WorthMin - y.WorthMin;
            });
            return configs;
        }

        public int GetWorthMaxByType(int type)
        {
            int value = 0;
            foreach (DropConfig config in dropDic.Values)
            {
                if (config.Type == type)
                {
                    // This takes the largest WorthMin of the type, not WorthMax. With no rows of
                    // that type, or only negative ones, it returns 0.
                    value= Mathf.Max(value, config.WorthMin);
                }
            }
            return value;
        }

        public bool IsDropID(int id)
        {
            return dropDic.ContainsKey(id);
        }

        private void Clear()
        {
            Instance = null;
            dropDic.Clear();

            EventNotificationCenter.GetInstance().RemoveListener("Manager_Init", InitConfig);
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
        }
    }
}
