/*
 * Holds one warehouse level row read from JSON, with its cost parsed into a CostInfo and the
 * maximum level copied from the building config with the same id.
 */
using System.Text;

namespace Base
{
    public class WarehouseConfig
    {
        /// <summary>
        /// Warehouse.json - Id, Level, Cost, Value
        /// </summary>
        public int Id { get; private set; }

        public int Level { get; private set; }

        public CostInfo Cost { get; private set; }

        public int Value { get; private set; }

        public int MaxLevel { get; private set; }

        public WarehouseConfig(JsonValue json)
        {
            Id = json.Get("configId").GetInt();
            Level = json.Get("level").GetInt();

            Cost = new CostInfo();
            // The cost field holds JSON text inside a string, so it is parsed a second time before
            // CostInfo reads it.
            Cost.InitInfo(JsonUtility.ToObjectFromJS(json.Get("cost").GetString()));
            Value = json.Get("value").GetInt();

            MaxLevel = BuildingManager.Instance.GetBuildingConfigByID(Id).InitJson.Get("maxLevel").GetInt();
        }
    }
}
