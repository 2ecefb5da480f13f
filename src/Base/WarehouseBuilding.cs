namespace Base
{
	/// <summary>
	/// Warehouses 8000 (crops) and 8001 (goods); a tap opens the warehouse panel.
	/// </summary>
	public class WarehouseBuilding : BuildingDefinition
	{
		public WarehouseBuilding(LSharpBehavior behavior) : base(behavior)
		{
			typeId = (int)BuildingType.Warehouse;
		}

		/// <summary>
		/// True for the crop warehouse, 8000.
		/// </summary>
		public static bool IsWine(int warehouseId)
		{
			return warehouseId == 8000;
		}

		public override BuildingData OnAwake(Building build, BuildingInfo info)
		{
			return new WarehouseBuildingData(build, info);
		}

		/// <summary>
		/// Only the player's own warehouses count for storage space.
		/// </summary>
		public override void OnStart(Building build)
		{
			base.OnStart(build);
			if (!GlobalConfig.isVisitModel)
			{
				WarehouseManager.Instance.AddWarehouse(build);
			}
			build.PlayLoopAnimation("idle");
		}

		public override void OnTap(Building build)
		{
			base.OnTap(build);
			build.PlayClickAnimation(null);
			OpenWarehouse(build, false);
		}

		public override BuildingEffect BindingEffect(Building build)
		{
			return new WarehouseEffect(build);
		}

		/// <summary>
		/// upActive opens the panel on its upgrade tab.
		/// </summary>
		public void OpenWarehouse(Building build, bool upActive)
		{
			WarehousePanelController.Create(build, upActive);
		}
	}
}
