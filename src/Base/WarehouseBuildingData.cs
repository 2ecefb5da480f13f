/*
 * Tracks a warehouse's level and reads its cost and capacity from the warehouse config entry for
 * that level. The entries are loaded once per data object and keyed by level.
 */
using System.Collections.Generic;

namespace Base
{
    //仓库
    public class WarehouseBuildingData : BuildingData
    {
        private Dictionary<int, WarehouseConfig> configDic = new Dictionary<int, WarehouseConfig>();

        public WarehouseBuildingData(Building b, BuildingInfo info) : base(b, info)
        {
            CurrentLevel = InfoJson.Get("level").GetInt();
        }

        public int CurrentLevel { get; private set; }

        private WarehouseConfig Config
        {
            get
            {
                // Filled on first use from every config that shares this ConfigId. A repeated
                // level replaces the earlier entry, and reading a level with no entry throws
                // KeyNotFoundException.
                if (configDic == null || configDic.Count==0)
                {
                    List<WarehouseConfig> list = WarehouseManager.Instance.GetWarehouseConfigByConfigId(ConfigId);
                    configDic.Clear();
                    foreach (var wh in list)
                    {
                        configDic[wh.Level] = wh;
                    }
                }
                return configDic[CurrentLevel];
            }
        }

        public CostInfo Cost { get { return Config.Cost; } }

        public int CurrentCapacity { get { return Config.Value; } }
        /// <summary>
        /// Fills configDic through Config before reading it, and it
        /// throws at max level.
        /// </summary>
        public int NextCapacity { get { var current = Config; return configDic[CurrentLevel+1].Value; } }

        public bool IsMaxLevel()
        {
            // MaxLevel comes from the current level's entry.
            return CurrentLevel >= Config.MaxLevel;
        }

        public void LevelUp()
        {
            // Only the local level rises; Cost and the capacities then read the next level's
            // entry.
            CurrentLevel += 1;
            build.PlayAnimation("produce","idle");
            (build.effect as WarehouseEffect).ShowLevelUp();
        }
    }
}
