/*
 * Holds the shipyard config as a map from ship id to unlock level. The map is filled when the
 * "Manager_Init" notification fires. On "Manager_Clear" it empties the map, drops the static
 * Instance and the unlock callback, and unregisters both listeners, so this instance does not
 * react again.
 */
using System.Collections.Generic;
using System.Linq;

namespace Base {

    public class ShipyardManager : LMonoBehaviour
    {
        public static ShipyardManager Instance;

        public SystemDelegate.IntDelegate OnShipUnlock;

        private const string Config_Shipyard_Path = "GameConfigShipyard";

        private Dictionary<int, int> idToLv = new Dictionary<int, int>();


        public ShipyardManager(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;

            EventNotificationCenter.GetInstance().AddListener("Manager_Init", InitConfig);
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
        }

        private void InitConfig()
        {
            JsonValue json = BJUtility.LoadJsonConfig(Config_Shipyard_Path).Get("root");

            for (int i = 0; i < json.GetLength(); i++)
            {
                ShipConfig config = new ShipConfig(json.Get(i));
                // A duplicate shipId in the config makes Dictionary.Add throw.
                idToLv.Add(config.ID, config.UnlockLevel);
            }
        }

        private void Clear()
        {
            Instance = null;
            OnShipUnlock = null;
            idToLv.Clear();

            EventNotificationCenter.GetInstance().RemoveListener("Manager_Init", InitConfig);
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
        }


        public List<int> GetIdList()
        {
            // Returns a new list each call, so callers can modify it without affecting the map.
            // The order follows dictionary enumeration.
            return idToLv.Keys.ToList();
        }

        public int GetShipUnlockLv(int id)
        {
            // An id missing from the config throws KeyNotFoundException.
            return idToLv[id];
        }


        private class ShipConfig
        {
            public int ID { get; private set; }
            public int UnlockLevel { get; private set; }

            public ShipConfig(JsonValue json)
            {
                ID = json.Get("shipId").GetInt();
                UnlockLevel = json.Get("unlock").GetInt();
            }
        }
    }
}
