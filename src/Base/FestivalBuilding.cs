/*
 * Handles festival buildings. CollectEnable in FestivalBuildingData decides whether a tap claims a
 * reward or only shows the tip until release. The reward reply's endTime restarts the data, then
 * its currency is applied at the building and the tip is shown again. Collect also adds the
 * negated configured Environment value to EnvManager.
 */
using System;
using UnityEngine;

namespace Base
{
	public sealed class FestivalBuilding : BuildingDefinition
	{
		public FestivalBuilding (LSharpBehavior behavior) : base (behavior)
		{
			typeId = 7;
		}

		public override BuildingData OnAwake (Building build, BuildingInfo info)
		{
			build.PlayLoopAnimation ("idle", null, null);
			return new FestivalBuildingData (build, info);
		}

		public override void OnStart (Building build)
		{
			base.OnStart (build);
			((FestivalBuildingData)build.data).OnStart ();
		}

        public override void Collect(Building build)
        {
            base.Collect(build);
            EnvManager.Instance.AddEnvironment(build.config.Environment * -1);
        }

        public override void OnTap (Building build)
		{
			build.PlayClickAnimation (null);
			if (((FestivalBuildingData)build.data).CollectEnable) {
                GetRewardCommand(build);
			} else {
				build.ShowTip (true);
			}
		}

		public override void OnRelease (Building build)
		{
			base.OnRelease (build);
			// The tip shown on tap while the building is not collectable is hidden again on
			// release.
			if (!((FestivalBuildingData)build.data).CollectEnable) {
				build.ShowTip (false);
			}
		}

		public override BuildingTip AddTip (Building build)
		{
			return GlobalConfig.isVisitModel ? null : LSharpHelper.GetLSharp<FestivalBuildTip> (HudItemController.Instance.Create (build.TopAnchor, HUDItemType.FestivalTip));
		}

		public void GetRewardCommand (Building build)
		{
			SocketNetCommand command = new SocketNetCommand (23104, json => {
                FestivalBuildingData buildingData = (FestivalBuildingData)build.data;
                buildingData.Restart (json.Get ("endTime").GetLong ());
                RewardManager.Instance.ProcessCurrency (json, build.transform);
				build.ShowTip (true);
			});
			command.AddField ("buildId", build.ID);
			// operaTime is the client's current game time, and the claim is sent through SendDelay
			// rather than directly.
			command.AddField ("operaTime", GameManager.GetInstance ().GetCurrentTime ());
			SocketDelayManager.Instance.SendDelay (command, false);
		}
	}
}
