/*
 * Drives the construction-centre building. It creates a ConstrCentreBuildingData, starts the idle
 * loop and resizes the BoxCollider on start, and on tap adjusts the data's tick before opening the
 * panel. In visit mode no tip is added.
 */
using UnityEngine;

namespace Base
{
	public class ConstrCentreBuilding : BuildingDefinition
	{
		public ConstrCentreBuilding (LSharpBehavior behavior) : base (behavior)
		{
			typeId = 14;
		}

		public override BuildingData OnAwake (Building build, BuildingInfo info)
		{
			return new ConstrCentreBuildingData (build, info);
		}

		public override void OnStart (Building build)
		{
			base.OnStart (build);
			build.PlayLoopAnimation ("idle", null, null);
			BoxCollider col = build.gameObject.GetComponent<BoxCollider> ();
			// The collider gets a fixed centre and size on start, replacing the values it had
			// before.
			col.center = new Vector3 (1, 0, 2.5F);
			col.size = new Vector3 (7.5F, 0.3F, 7);
		}

		public override void OnTap (Building build)
		{
			base.OnTap (build);
			ConstrCentreBuildingData data = (ConstrCentreBuildingData)build.data;
			// A building in the tip state restarts its tick; the tick is then paused in every case
			// before the panel opens.
			if (data.IsTip) {
				data.RestartTick ();
			}
			data.PauseTick ();
			ConstrCentreController.Create ((ConstrCentreBuildingData)build.data);
		}

		public override BuildingTip AddTip (Building build)
		{
			if (GlobalConfig.isVisitModel)
				return null;
			return (ConstrCentreBuildTip)LSharpHelper.AddLSharp<LSharpBehavior> (HudItemController.Instance.Create (build.TopAnchor, HUDItemType.ConstrCentreTip), "ConstrCentreBuildTip", true).GetController ();
		}
	}
}
