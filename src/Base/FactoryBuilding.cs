/*
 * Factory production building. In the idle, busy and full tap states it opens the production panel
 * for its FactoryBuildingData. In the finish state it sends a reap request when CollectRes
 * succeeds. CompleteSuccess finds the building by the buildId in resourceGainInfo, not by a
 * captured reference, then finishes the resource, applies the next end time and recalculates
 * timing before firing the task events.
 */
using UnityEngine;

namespace Base
{
	/// <summary>
	/// 工厂执行委托.
	/// </summary>
	public sealed class FactoryBuilding : ProductionBuilding
	{
		public FactoryBuilding (LSharpBehavior behavior) : base (behavior)
		{
			typeId = 1;
		}

		public override BuildingData OnAwake (Building build, BuildingInfo info)
		{
			base.OnAwake (build, info);
			return new FactoryBuildingData (build, info);
		}

		public override BuildingTip AddTip (Building build)
		{
			return GlobalConfig.isVisitModel ? null : LSharpHelper.GetLSharp<ProductionBuildTip> (HudItemController.Instance.Create (build.TopAnchor, HUDItemType.Res));
		}

		protected override void OnIdle (Building build)
		{
			base.OnIdle (build);
			ProductionPanelController.Create ((FactoryBuildingData)build.data);
		}

		protected override void OnBusy (Building build)
		{
			base.OnBusy (build);
			ProductionPanelController.Create ((FactoryBuildingData)build.data);
		}

		protected override void OnFull (Building build)
		{
			base.OnFull (build);
			ProductionPanelController.Create ((FactoryBuildingData)build.data);
		}

		protected override void OnFinish (Building build)
		{
			base.OnFinish (build);
			ProductionBuildingData data = (ProductionBuildingData)build.data;
			if (data.CollectRes ()) {
				SendReapCommand (build);
			}
		}

		protected override void CompleteSuccess (JsonValue json)
		{
			JsonValue info = json.Get ("resourceGainInfo");
			// A reply without resourceGainInfo changes nothing.
			if (!info.IsNull ()) {
				Building build = BuildingManager.Instance.GetBuildingByID (info.Get ("buildId").GetInt ());
				RewardManager.Instance.ProcessCurrency (json);
				ProductionBuildingData data = (ProductionBuildingData)build.data;
				data.FinishRes ();
				data.UpdateEndTime (info.Get ("nextTime"));
				data.CalculateTime ();
				TaskEventManager.Instance.OnReapResources (info.Get ("resource").GetInt (), info.Get ("num").GetInt ());
				TaskEventManager.Instance.OnReap (build.ID);
            }
		}
	}
}
