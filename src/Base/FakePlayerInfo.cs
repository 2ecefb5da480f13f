/*
 * Builds player info from a JSON record with the fields gpId, name, icon, level and shipId, where
 * a missing or zero shipId becomes 1.
 */
using UnityEngine;

namespace Base
{
    public class FakePlayerInfo : BasePlayerInfo
    {
        public int shipId { get; protected set; }
        public int Type { get; private set; }

        public FakePlayerInfo(JsonValue json)
        {
            GpId = json.Get("gpId").GetString();
            Name = json.Get("name").GetString();
            Icon = json.Get("icon").GetString();
            Level = json.Get("level").GetInt();
            shipId = json.Get("shipId").GetInt();
            // Example: shipId 0 in the JSON is stored as 1; any other value is kept.
            if (shipId == 0)
            {
                shipId = 1;
            }
        }
    }
}
