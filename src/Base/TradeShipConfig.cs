/*
 * Holds the settings for one trade ship type, read from one JSON entry of the ship config table.
 */
using UnityEngine;

namespace Base
{
    public class TradeShipConfig
    {
        public int ID { get; private set; }
        /// <summary>
        /// Percent bonuses: NewOrderJson multiplies rewards by (1 + value / 100), and the panel
        /// shows them through PercentAddFormat.
        /// </summary>
        public int CoinProfit { get; private set; }
        public int ExpProfit { get; private set; }
        public int RefreshTime { get; private set; }
        public int TransportNum { get; private set; }
        public int CreateTime { get; private set; }
        public CostInfo CreateCost { get; private set; }

        public TradeShipConfig(JsonValue json)
        {
            ID = json.Get("id").GetInt();
            CoinProfit = json.Get("coinProfit").GetInt();
            ExpProfit = json.Get("expProfit").GetInt();
            RefreshTime = json.Get("refreshTime").GetInt();
            TransportNum = json.Get("transportNum").GetInt();
            // The build time is read from the "time" key.
            CreateTime = json.Get("time").GetInt();
            CreateCost = new CostInfo();
            // The cost arrives as a JSON string inside the entry, so it is parsed again before
            // CostInfo.InitInfo reads it.
            CreateCost.InitInfo(JsonUtility.ToObjectFromJS(json.Get("costInfo").GetString()));
        }
    }
}
