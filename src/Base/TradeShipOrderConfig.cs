/*
 * Config rows for trade orders: TradeShipOrderConfig describes one resource an order can ask for,
 * and OrderPropConfig one bonus item an order can grant. Both set the Weight inherited from
 * RollBase, which RollHelper uses for weighted picks in TradeShipOrderManager.
 */
using UnityEngine;

namespace Base
{
    public class TradeShipOrderConfig : RollBase
    {
        public int ID { get; private set; }
        public int Res { get; private set; }
        /// <summary>
        /// The quantity range and the level range are both inclusive; NewOrderJson rolls a quantity
        /// from MinNum to MaxNum and keeps a row only while the player level lies between LevelMin
        /// and LevelMax.
        /// </summary>
        public int MinNum { get; private set; }
        public int MaxNum { get; private set; }
        public int LevelMin { get; private set; }
        public int LevelMax { get; private set; }
        public bool IsRare { get; private set; }

        public TradeShipOrderConfig(JsonValue json)
        {
            ID = json.Get("id").GetInt();
            Res = json.Get("resource").GetInt();
            Weight = json.Get("weight").GetFloat();
            MinNum = json.Get("minNum").GetInt();
            MaxNum = json.Get("maxNum").GetInt();
            LevelMin = json.Get("levelMin").GetInt();
            LevelMax = json.Get("levelMax").GetInt();
            // True only when "isRate" is 1; this decides whether the row goes into the rare list
            // or the normal list.
            IsRare = json.Get("isRate").GetInt() == 1;
        }
    }

    public class OrderPropConfig : RollBase
    {
        public int ID { get; private set; }
        /// <summary>
        /// A prop row can be rolled once the player level is at or above Level.
        /// </summary>
        public int Level { get; private set; }
        public KnapsackItem Item { get; private set; }

        public OrderPropConfig(JsonValue json)
        {
            ID = json.Get("id").GetInt();
            Level = json.Get("level").GetInt();
            Weight = json.Get("weight").GetFloat();
            Item = KnapsackItem.Create(json.Get("resource").GetInt(), json.Get("num").GetInt());
        }
    }
}
