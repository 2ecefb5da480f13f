/*
 * Loads the order destination table from the GameConfigOrderDst JSON and picks destinations for
 * new orders. The manager fills its list on the Manager_Init event and empties it on
 * Manager_Clear. GetDstByExp rolls a destination type from the player's level weights, then rolls
 * one config of that type through RollHelper. ConstrOrderEnvConfig reads a separate pair of fields
 * from its own JSON.
 */
using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// 即Dst表
    /// </summary>
    public class CentreOrderDstConfig : RollBase
    {
        public CentreOrderDstConfig(JsonValue json)
        {
            ID = json.Get("id").GetInt();
            Name = json.Get("name").GetString();
            Type = (OrderDstType)json.Get("type").GetInt();
            Detail = json.Get("detail").GetString();
            // Weight is set on the RollBase part of the config.
            Weight = json.Get("weight").GetFloat();
            Res = new List<int>();
            // res holds a JS array as a string; it is parsed and copied into the int list.
            JsonUtility.CopyJsonToIntList(JsonUtility.ToObjectFromJS(json.Get("res").GetString()), Res);
            rate = json.Get("rate").GetFloat();
        }

        public int ID { get; private set; }
        public string Name { get; private set; }
        public OrderDstType Type { get; private set; }
        public string Detail { get; private set; }
        public List<int> Res { get; private set; }
        /// <summary>
        /// 特殊订单概率
        /// </summary>
        public float rate { get; private set; }
    }

    public class ConstrOrderDstManager : LMonoBehaviour
    {
        private const string Config_Path = "GameConfigOrderDst";
        public static ConstrOrderDstManager Instance;

        private List<CentreOrderDstConfig> configList = new List<CentreOrderDstConfig>();

        public ConstrOrderDstManager(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;

            // Loading waits for the global Manager_Init event instead of happening in the
            // constructor.
            EventNotificationCenter.GetInstance().AddListener("Manager_Init", this.Init);
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
        }

        private void Init()
        {
            // Each element of the root array becomes one config, appended in table order.
            JsonValue json = BJUtility.LoadJsonConfig(Config_Path).Get("root");
            for (int i = 0; i < json.GetLength(); ++i)
            {
                CentreOrderDstConfig config = new CentreOrderDstConfig(json.Get(i));
                configList.Add(config);
            }
        }

        private void Clear()
        {
            // Drops the static Instance and both event listeners.
            Instance = null;
            configList.Clear();

            EventNotificationCenter.GetInstance().RemoveListener("Manager_Init", this.Init);
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
        }

        public CentreOrderDstConfig GetDstByExp(int exp)
        {
            PlayerLevelConfig lvConfig = PlayerLevelManager.Instance.GetPlayerLvConfigByExp(exp);
            OrderDstType type = GetDstType(lvConfig.DstWeight);

            // Hands RollHelper only the configs of the rolled type; FindAll yields an empty list
            // when no config has that type.
            return RollHelper.RollOne(configList.FindAll(c => c.Type == type));
        }

        public CentreOrderDstConfig GetConfig(int id)
        {
            for (int i = 0; i < configList.Count; i++)
            {
                if (configList[i].ID == id)
                {
                    return configList[i];
                }
            }

            // Returns null for an unknown ID.
            return null;
        }

        /// <summary>
        /// Weight index i maps to enum value i + 1. With weights 60, 30 and 10 the total is 100; a
        /// roll of 75 minus 60 leaves 15, and minus 30 goes negative at i = 1, giving
        /// (OrderDstType)2. If every weight is 0, the roll is 0, never goes negative, and Normal is
        /// returned.
        /// </summary>
        private static OrderDstType GetDstType(List<int> weights)
        {
            int total = 0;
            for (int i = 0; i < weights.Count; i++)
            {
                total += weights[i];
            }

            // The int overload of Range excludes total, so the roll lies between 0 and total - 1.
            int randomVal = UnityEngine.Random.Range(0, total);
            for (int i = 0; i < weights.Count; i++)
            {
                randomVal -= weights[i];
                if (randomVal < 0)
                {
                    return (OrderDstType)(i + 1);
                }
            }

            return OrderDstType.Normal;
        }
    }

    public class ConstrOrderEnvConfig
    {
        public ConstrOrderEnvConfig(JsonValue json)
        {
            CoinMax = json.Get("coinMax").GetInt();
            EnvAdd = json.Get("envAdd").GetInt();
        }

        public int CoinMax { get; private set; }
        public int EnvAdd { get; private set; }
    }
}
