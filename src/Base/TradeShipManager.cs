/*
 * Loads the trade ship table and looks ship types up by ID. The constructor sets Instance and
 * listens for the "Manager_Init" and "Manager_Clear" events; Init fills the dictionary from the
 * "GameConfigTradeShip" config and Clear empties it and drops both listeners.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Base
{
    public class TradeShipManager : LMonoBehaviour
    {
        const string Config_Path = "GameConfigTradeShip";

        public static TradeShipManager Instance;

        Dictionary<int, TradeShipConfig> configDic = new Dictionary<int, TradeShipConfig>();

        public TradeShipManager(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;

            EventNotificationCenter.GetInstance().AddListener("Manager_Init", Init);
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
        }

        void Init()
        {
            var json = BJUtility.LoadJsonConfig(Config_Path).Get("root");

            for (int i = 0; i < json.GetLength(); i++)
            {
                var config = new TradeShipConfig(json.Get(i));
                // If an ID appears twice, the first entry is kept and later ones are ignored.
                if (!configDic.ContainsKey(config.ID))
                {
                    configDic.Add(config.ID, config);
                }
            }
        }

        void Clear()
        {
            // After Clear both listeners are gone and Instance is null, so a new manager has to be
            // constructed before the table can load again.
            Instance = null;
            configDic.Clear();
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Init", Init);
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
        }

        public TradeShipConfig GetConfig(int id)
        {
            // Returns null for an ID that is not in the table.
            return configDic.ContainsKey(id) ? configDic[id] : null;
        }
    }
}
