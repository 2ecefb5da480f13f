/*
 * Turns one island's config JSON into read-only config objects. Islands that are not of trade type
 * keep only id, ocean and type, and their three lists stay null. For trade islands, the "unlock"
 * field is a string parsed as a JS-style object. Its "task", "res" and "Treasure" arrays give the
 * unlock favor for each slot, matched by index to order slots, resource entries and treasure
 * entries. Order cooldowns are read from TradeIslandManager.Instance.TaskCdList, so that list must
 * be filled before a trade config is built.
 */
using System.Collections.Generic;
using System.Text;

namespace Base
{
    public class TradeIslandConfig
    {
        public TradeIslandConfig(JsonValue json)
        {
            ID = json.Get("id").GetInt();
            Ocean = (OceanType)json.Get("mapId").GetInt();
            Type = (IslandType)json.Get("type").GetInt();
            // Non-trade islands stop here and leave OrderList, ResList and TreasureList null, so
            // callers must check Type before reading them.
            if (Type != IslandType.Trade)
            {
                return;
            }

            JsonValue unlock = JsonUtility.ToObjectFromJS(json.Get("unlock").GetString());
            OrderList = new List<TradeIslandOrderConfig>();
            JsonValue task = unlock.Get("task");
            // The order slot count follows the length of unlock.task. Each index i also reads
            // TaskCdList[i], so TaskCdList needs at least as many entries as task.
            for (int i = 0; i < task.GetLength(); i++)
            {
                OrderList.Add(new TradeIslandOrderConfig(TradeIslandManager.Instance.TaskCdList[i], task.Get(i).GetInt()));
            }

            ResList = new List<TradeIslandResConfig>();
            JsonValue resources = JsonUtility.ToObjectFromJS(json.Get("resources").GetString());
            JsonValue res = unlock.Get("res");
            // The count follows the resources array, and unlock.res is read at the same index. It
            // therefore has to be at least as long as resources.
            for (int i = 0; i < resources.GetLength(); i++)
            {
                ResList.Add(new TradeIslandResConfig(resources.Get(i), res.Get(i).GetInt()));
            }

            TreasureList = new List<TreasureConfig>();
            JsonValue treasure = JsonUtility.ToObjectFromJS(json.Get("treasure").GetString());
            JsonValue unlockTreasure = unlock.Get("Treasure");
            // The count follows the treasure array, and unlockTreasure is read in parallel at each
            // index.
            for (int i = 0; i < treasure.GetLength(); i++)
            {
                TreasureList.Add(new TreasureConfig(treasure.Get(i), unlockTreasure.Get(i).GetInt()));
            }
        }

        public int ID { get; private set; }
        public OceanType Ocean { get; private set; }
        public IslandType Type { get; private set; }
        public List<TradeIslandOrderConfig> OrderList { get; private set; }
        public List<TradeIslandResConfig> ResList { get; private set; }
        public List<TreasureConfig> TreasureList { get; private set; }
    }

    public class TradeIslandOrderConfig
    {
        public TradeIslandOrderConfig(long cd, int unlock)
        {
            CdTime = cd;
            UnlockFavor = unlock;
        }

        public long CdTime { get; private set; }
        public int UnlockFavor { get; private set; }
    }

    public class TradeIslandResConfig
    {
        public TradeIslandResConfig(JsonValue json, int unlock)
        {
            ID = json.Get("id").GetInt();
            Cost = RuleInfo<CostInfo>.Create(json);
            UnlockFavor = unlock;
        }

        public int ID { get; private set; }
        public CostInfo Cost { get; private set; }
        /// <summary>
        /// The value is not stored. Each read looks up the resource's ProduceTime, so it always
        /// follows the current resource config.
        /// </summary>
        public long CdTime { get { return ResourcesManager.Instance.GetResourcesConfigById(ID).ProduceTime; } }
        public int UnlockFavor { get; private set; }
    }
    
    public class TreasureConfig
    {
        public TreasureConfig(JsonValue json, int unlock)
        {
            ID = json.Get("id").GetInt();
            Type = (TreasureType)json.Get("type").GetInt();
            // The building check uses the id exactly as read from JSON. That is why it runs before
            // the id is replaced below.
            if (Type == TreasureType.Res && KnapsackManager.IsBuilding(ID))
            {
                Type = TreasureType.Building;
            }

            // From here on, ID holds the value returned by GetTrueType, not the raw JSON id.
            ID = KnapsackManager.GetTrueType(ID);
            Cost = RuleInfo<CostInfo>.Create(json);
            CdTime = json.Get("cd").GetLong();
            UnlockFavor = unlock;
        }

        public int ID { get; private set; }
        public TreasureType Type { get; private set; }
        public CostInfo Cost { get; private set; }
        public long CdTime { get; private set; }
        public int UnlockFavor { get; private set; }
    }
}
