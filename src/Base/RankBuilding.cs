/*
 * Type-15 building that loops its idle animation on start; a tap plays the click animation and
 * opens the rank panel, in visit mode as well.
 */
namespace Base
{
	public class RankBuilding : BuildingDefinition
	{
		public RankBuilding(LSharpBehavior behavior) : base(behavior)
		{
			typeId = 15;
		}
		
		public override BuildingData OnAwake(Building build, BuildingInfo info)
		{
			return new RankBuildingData(build, info);
		}

		public override void OnStart(Building build)
		{
			base.OnStart(build);
			build.PlayLoopAnimation("idle");
		}

		public override void OnTap(Building build)
		{
			OpenRank(build);
		}
		
		public override void OnVisitTap(Building build)
		{
			OpenRank(build);
		}

		private void OpenRank(Building build)
		{
			build.PlayClickAnimation(null);
			RankPanelController.Create();
		}
	}
}
