
/*
 * Type-18 building whose tip and tap are both disabled in visit mode; a tap opens the recover
 * panel for that building.
 */
namespace Base
{
	public class RecoverBuilding : BuildingDefinition
	{
		private int roleBuildAddEnv;
		
		public RecoverBuilding(LSharpBehavior behavior) : base(behavior)
		{
			typeId = 18;
		}
		
		public override BuildingData OnAwake(Building build, BuildingInfo info)
		{
			return new RecoverBuildingData(build, info);
		}
		
		public override BuildingTip AddTip(Building build)
		{
			if (GlobalConfig.isVisitModel)
				return null;
			return HudItemController.Instance.Create(build.TopAnchor, HUDItemType.RecoverTip, () => build.OnTap((Gesture) null)).GetLSharp<RecoverBuildTip>();
		}

		public override void OnTap(Building build)
		{
			if (GlobalConfig.isVisitModel)
				return;
			RecoverBuildingStatus status = ((RecoverBuildingData) build.data).status;
			// Taps are ignored unless the status is Cycle or Idle, and base tap handling runs only
			// when they pass.
			if (status != RecoverBuildingStatus.Cycle && status != RecoverBuildingStatus.Idle)
				return;
			base.OnTap(build);
			RecoverPanelController.Create(build);
		}
	}
}
