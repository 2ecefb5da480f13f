/*
 * Holds one row of the time-to-cost table: a cost type, an inclusive range of remaining time and
 * the DiamondNum price for that range. Load fills it from JSON and keeps only the amount of item
 * 102 from the cost list, or 0 when the list has none.
 */
using UnityEngine;

namespace Base
{
    public class TimeCostConfig
    {
        public TimeCostConfig()
        {
        }

        public void Load(JsonValue json)
        {
            ID = json.Get("id").GetInt();
            Type = (TimeCostType)json.Get("type").GetInt();
            MinValue = json.Get("rangeMin").GetInt();
            MaxValue = json.Get("rangeMax").GetInt();
            CostInfo info = new CostInfo();
            // costInfo arrives as a JSON string and is parsed before CostInfo reads it.
            info.InitInfo(JsonUtility.ToObjectFromJS(json.Get("costInfo").GetString()));
            KnapsackItem item = info.GetItem(102);
            DiamondNum = item != null ? item.GetNum() : 0;
        }

        public int ID
        {
            get;
            protected set;
        }

        public TimeCostType Type
        {
            get;
            protected set;
        }

        public int MinValue
        {
            get;
            protected set;
        }

        public int MaxValue
        {
            get;
            protected set;
        }

        public int DiamondNum
        {
            get;
            protected set;
        }
    }
}
