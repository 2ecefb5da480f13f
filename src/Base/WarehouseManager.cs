/*
 * Keeps the warehouse config table and the player's warehouse buildings, and tells whether
 * incoming items would overflow a warehouse. The constructor subscribes to the manager init and
 * clear events; Init loads the config, and Clear drops the singleton and both subscriptions.
 * Buildings are registered through AddWarehouse. The CheckSpace overloads compare incoming items
 * with each registered warehouse's remaining space and can open WarehouseTipController for the
 * warehouse that overflows.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Base
{
    public class WarehouseManager : LMonoBehaviour
    {
        private const string Config_Path = "GameConfigWarehouse";
        public static WarehouseManager Instance;
		
		private Dictionary<int, WarehouseBuildingData> warehouseDic = new Dictionary<int, WarehouseBuildingData>();
		private List<WarehouseConfig> configList = new List<WarehouseConfig>();
		public RewardInfo CacheReward = new RewardInfo();

		public WarehouseManager(LSharpBehavior behavior):base(behavior)
        {
            Instance = this;
			EventNotificationCenter.GetInstance().AddListener("Manager_Init", Init);
			EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
        }
		
		private void Init()
		{
			JsonValue json = BJUtility.LoadJsonConfig(Config_Path);
			JsonValue obj = json.Get("root");
			// Cleared first, so a repeated init replaces the table instead of appending to it.
			configList.Clear();
			for (int i=0; i<obj.GetLength(); i++) {
				configList.Add(new WarehouseConfig(obj.Get(i)));
			}
		}
		
        private void Clear()
		{
			Instance = null;
			EventNotificationCenter.GetInstance().RemoveListener("Manager_Init", Init);
			EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
		}

		#region Get

		public List<WarehouseConfig> GetWarehouseConfigByConfigId(int configId)
		{
			return configList.FindAll(config => config.Id == configId);
		}

		#endregion



		#region CheckSpace

		public void AddWarehouse(Building warehouse)
		{
			// Keyed by config id, so a second building with the same config replaces the first.
			warehouseDic[warehouse.config.Id] = (WarehouseBuildingData)warehouse.data;
		}

		/// <summary>
		/// Remaining space is capacity minus each resource's quantity times its CanStore weight; a
		/// warehouse that is not registered has no limit and returns int.MaxValue.
		/// </summary>
		private int WarehouseSpace(int warehouseId)
		{
			if (warehouseDic.ContainsKey(warehouseId)) {
				WarehouseBuildingData bdData = warehouseDic[warehouseId];
				List<ResourcesConfig> resConfigs = ResourcesManager.Instance.GetResourcesByWarehouse(warehouseId);
				int num = 0;
				foreach (ResourcesConfig config in resConfigs) {
					num += KnapsackManager.Instance.GetItemNum(config.Id) * config.CanStore;
				}

				return bdData.CurrentCapacity-num;
			}
			return int.MaxValue;
		}

		/// <summary>
		/// Returns the first registered warehouse, in dictionary order, whose incoming weighted
		/// load exceeds its remaining space, or 0 when none does. Example: capacity 100 holding 30
		/// units of a resource with CanStore 2 leaves 40, and an incoming 25 of it weighs 50, so
		/// that warehouse id is returned.
		/// </summary>
		private int OverflowWarehouseId(List<KnapsackItem> itemList)
		{
			foreach (int warehouseId in warehouseDic.Keys) {
				int num = 0;
				for (int i=0; i<itemList.Count; i++) {
					ResourcesConfig resConfig = ResourcesManager.Instance.GetResourcesConfigById(itemList[i].GetItemType());
					if (resConfig == null || !resConfig.IsCanStore) {
						continue;
					}
					if (warehouseId == resConfig.WarehouseId) {
						num += itemList[i].GetNum() * resConfig.CanStore;
					}
				}
				// num > 0 skips warehouses that receive nothing from this list, even if they are
				// already over capacity.
				if (num > 0 && num > WarehouseSpace(warehouseId)) {
					return warehouseId;
				}
			}

			return 0;
		}

		/// <summary>
		/// Counts raw quantities of storable resources, without the CanStore weight; an
		/// unregistered warehouse counts as 0.
		/// </summary>
		public int GetResCount(int warehouseId)
		{
			int num = 0;
			if (warehouseDic.ContainsKey(warehouseId)) {
				foreach (ResourcesConfig config in ResourcesManager.Instance.GetResourcesByWarehouse(warehouseId)) {
					if (!config.IsCanStore) {
						continue;
					}
					num += KnapsackManager.Instance.GetItemNum(config.Id);
				}
			}
			return num;
		}

		public int GetCurrentCapacity(int warehouseId)
		{
			if (warehouseDic.ContainsKey(warehouseId)) {
				return warehouseDic[warehouseId].CurrentCapacity;
			}
			return int.MaxValue;
		}

		public bool CheckSpace(KnapsackItem item, bool isTips=false)
		{
			List<KnapsackItem> itemList = new List<KnapsackItem>();
			itemList.Add(item);
			int warehouseId = OverflowWarehouseId(itemList);
			// 0 means no overflow; any other result is a key of warehouseDic, so the lookup for
			// the tip finds its building.
			if (isTips && warehouseId != 0) {
				WarehouseTipController.Create(warehouseDic[warehouseId].build);
			}
			return warehouseId == 0;
		}

		public bool CheckSpace(RewardInfo info, bool isTips=false)
		{
			int warehouseId = OverflowWarehouseId(info.GetItems());
			if (isTips && warehouseId != 0) {
				WarehouseTipController.Create(warehouseDic[warehouseId].build);
			}
			
			return warehouseId == 0;
		}

		#endregion
    }
}
