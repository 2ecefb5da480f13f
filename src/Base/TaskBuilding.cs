
/*
 * Type-17 building whose tap opens the task panel and plays the click animation; no tip is shown
 * in visit mode.
 */
namespace Base
{
	public class TaskBuilding : BuildingDefinition
	{
		public TaskBuilding(LSharpBehavior behavior) : base(behavior)
		{
			typeId = 17;
		}
		
		public override BuildingData OnAwake(Building build, BuildingInfo info)
		{
			return new TaskBuildingData(build, info);
		}
		
		public override BuildingTip AddTip(Building build)
		{
			if (GlobalConfig.isVisitModel)
				return null;
			var tipObject = HudItemController.Instance.Create(build.TopAnchor, HUDItemType.TaskTip, null);
			// The TaskBuildTip script is attached at runtime before it is fetched as the returned
			// tip.
			tipObject.AddLSharp<LSharpBehavior>("TaskBuildTip", true);
			return tipObject.GetLSharp<TaskBuildTip>();
		}

		public override void OnTap(Building build)
		{
			TaskPanelController.Create();
			build.PlayClickAnimation(null);
			base.OnTap(build);
		}
	}
}
