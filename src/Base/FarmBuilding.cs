/*
 * Runs farm buildings, both field plots (IsField on the config id) and other farm producers,
 * including a drag gesture that plants or reaps across several buildings. During a drag, buildings
 * that pass the planting checks for RegResId are planted locally and gathered in farmBuildList,
 * and buildings of config BuildType with something to collect are gathered in reapBuildList.
 * SendProduceCommand and SendReapCommand hand each batch to the base send methods and reset the
 * gesture state. After a reap reply on a field, the tool moves on to another Full field of the
 * same config when more remains to collect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
	/// <summary>
	/// 田地执行委托.
	/// </summary>
	public sealed class FarmBuilding : ProductionBuilding
	{
		public const int FIELD = 2000;

		private const string SELECT_OBJ = "SelectObj";

        private int regResId;

        /// <summary>
        /// Controls whether CostCheck shows its prompt. It is set whenever a positive resource is
        /// chosen and cleared after the first successful planting in a drag.
        /// </summary>
        private bool tips = false;

        /// <summary>
        /// Config id of the buildings being reaped in the current drag; 0 means no reap gesture is
        /// active.
        /// </summary>
        public int BuildType;

        private List<Building> farmBuildList = new List<Building>();

        private List<Building> reapBuildList = new List<Building>();

        public FarmBuilding(LSharpBehavior behavior) : base(behavior)
        {
			typeId = 2;
		}

        public int RegResId
        {
            get
            {
                return regResId;
            }
            // Any positive id turns tips on, and 0 or below turns it off, so each new resource
            // choice re-enables the cost prompt.
            set
            {
                regResId = value;
                if (regResId > 0)
                {
                    tips = true;
                }
                else
                {
                    tips = false;
                }
            }
        }

        public override BuildingData OnAwake(Building build, BuildingInfo info)
        {
            base.OnAwake(build, info);
            return new FarmBuildingData(build, info);
        }

        public override BuildingTip AddTip(Building build)
        {
            return IsField(build.config.Id) || GlobalConfig.isVisitModel ? null : LSharpHelper.GetLSharp<ProductionBuildTip>(HudItemController.Instance.Create(build.TopAnchor, HUDItemType.Res));
        }

        public void SetSelectActive(Building build, bool active)
        {
            GameObject selectObj = UIHelper.FindChildDeep(build.gameObject, SELECT_OBJ);
            if (selectObj != null)
                selectObj.SetActive(active);
        }

        public override void OnDragging(Building build)
		{
			base.OnDragging (build);
			ProductionBuildingData data = (ProductionBuildingData)build.data;
            
            // A building is planted only when the gesture began at its first building (see
            // IsFirstClickBuild), it is not already listed, a resource is chosen, the data accepts
            // that resource and the building is Idle.
            if (IsFirstClickBuild(farmBuildList, build) && !farmBuildList.Contains(build) && RegResId > 0
                && data.CheckProduce(RegResId) && data.CurrentState == ProductionState.Idle)
            {
                ResourcesConfig resConfig = ResourcesManager.Instance.GetResourcesConfigById(RegResId);
                // resCopy keeps the chosen id so the pay action below can still plant it and
                // restore RegResId after the failure branch has set RegResId to 0.
                int resCopy = RegResId;
                SystemDelegate.VoidDelegate movePayAction = () =>
                {
                    ((ProductionBuildingData)build.data).AddProduce(resCopy);
                    farmBuildList.Add(build);
                    RegResId = resCopy;
                    SendProduceCommand();
                };
                // CostCheck reports whether the cost is met now. movePayAction is handed to it;
                // when run, that action plants this building, restores RegResId and sends the
                // batch straight away.
                bool green = RewardManager.Instance.CostCheck(resConfig.Cost, tips, movePayAction);
                if (FarmNewTool.Instance != null)
                    FarmNewTool.Instance.gameObject.SetActive(false);
                if (green)
                {
                    ((ProductionBuildingData)build.data).AddProduce(RegResId);
                    farmBuildList.Add(build);
                    tips = false;
                    AudioManager.Instance.PlaySound("farm_produce", gameObject);
                }
                else if (tips)
                {
                    // When the cost fails with the prompt on, the resource choice is dropped, so
                    // later buildings in this drag fail the RegResId check.
                    RegResId = 0;
                }
                if (IsField(build.config.Id))
                    SetSelectActive(build, false);
            }
            //判断产出条件3:判断BuildType是否有效
            //判断产出条件4:判断是不是同一种Build
            //判断产出条件5:判断是不是处于产出状态
            else if (!reapBuildList.Contains(build) && BuildType > 0 && build.config.Id == BuildType
                && data.CollectRes())
            {
                // Reaping during a drag only collects locally and plays effects; the server hears
                // of it when SendReapCommand sends the whole list.
                reapBuildList.Add(build);
                EffectHelper.Create("farm_effect", build.Model.transform.position, 2);
                AudioManager.Instance.PlaySound("farm_reap", gameObject);
            }
        }

        /// <summary>
        /// With an empty list, the candidate itself must be the building where the touch began
        /// (clickBuildId); otherwise the first listed building must be. This ties each gesture to
        /// its starting building.
        /// </summary>
        private bool IsFirstClickBuild(List<Building> buildList, Building build)
        {
            bool result = false;
            if (buildList.Count <= 0)
                result = build.ID == clickBuildId;
            else
                result = buildList[0].ID == clickBuildId;
            return result;
        }

		public void SendProduceCommand ()
		{
			// With nothing gathered or no resource chosen, no request is sent and the tap is
			// replayed on the touched field. In both cases the choice and the list are reset.
			if (farmBuildList.Count > 0 && RegResId > 0) {
				SendProduceCommand (farmBuildList, RegResId);
			} else {
				RestartTap ();
			}
			RegResId = 0;
			farmBuildList.Clear ();
		}

		public void SendReapCommand ()
		{
			if (reapBuildList.Count > 0 && BuildType > 0) {
				SendReapCommand (reapBuildList);
			} else {
				RestartTap ();
			}
			BuildType = 0;
			reapBuildList.Clear ();
		}

		private void RestartTap ()
		{
			// Replays OnTap only when the building under MultiTouch.Instance.Reg is a field.
			if (MultiTouch.Instance.Reg != null) {
				Building build = LSharpHelper.GetLSharp<Building> (MultiTouch.Instance.Reg);
				if (build != null && IsField (build.config.Id)) {
					OnTap (build);
				}
			}
		}

		protected override void OnIdle (Building build)
		{
			base.OnIdle (build);
			// FarmNewTool opens for any farm building here; only fields also get the SelectObj
			// highlight.
			FarmNewTool.Instance.Open (build);
            if (IsField (build.config.Id))
                SetSelectActive(build, true);
        }

		protected override void OnFull (Building build)
		{
			base.OnFull (build);
			FarmNewTool.Instance.Open (build);
            if (IsField(build.config.Id))
                SetSelectActive(build, true);
        }

		protected override void OnFinish (Building build)
		{
			base.OnFinish (build);
			// A finished field opens the tool. Other farm buildings reap straight away when
			// CollectRes succeeds.
			if (IsField (build.config.Id)) {
				FarmNewTool.Instance.Open (build);
                SetSelectActive(build, true);
            } else {
				ProductionBuildingData data = (ProductionBuildingData)build.data;
				if (data.CollectRes ()) {
					SendReapCommand (build);
				}
			}
		}

		protected override void Clear ()
		{
			base.Clear ();
			// The gesture lists are dropped along with the base state.
			reapBuildList.Clear ();
			farmBuildList.Clear ();
		}

		public override void OnRelease (Building build)
		{
			base.OnRelease (build);
			if (IsField (build.config.Id))
				SetSelectActive (build, false);
		}

		protected override void CompleteSuccess (JsonValue json)
		{
			JsonValue info = json.Get ("resourceGainInfo");
			if (!info.IsNull ()) {
				Building build = BuildingManager.Instance.GetBuildingByID (info.Get ("buildId").GetInt ());
				RewardManager.Instance.ProcessCurrency (json, build.TopAnchor);
				ProductionBuildingData data = (ProductionBuildingData)build.data;
				if (IsField (build.config.Id)) {
					// For fields the end time comes from the reply, and ticking stops once that
					// time is no later than the current game time.
					data.EndTime = info.Get ("endTime").GetLong ();
					data.CalculateTime ();
					if (data.EndTime <= GameManager.GetInstance ().GetCurrentTime ()) {
						data.StopTick ();
					}
					// With more to collect, the first pass looks for a Full field of the same
					// config whose next produce matches the head of the collect queue, and the
					// second pass accepts any Full one. The first hit is brought on screen and
					// tapped, and the method returns; only when both passes find nothing is the
					// tool reopened on this field.
					if (data.CollectQueue.Count > 0) {
						int resId = data.CollectQueue.Peek ().resID;
						foreach (Building item in BuildingManager.Instance.GetBuildingsByConfigId (build.config.Id)) {
							if (((ProductionBuildingData)item.data).CurrentState == ProductionState.Full && ((ProductionBuildingData)item.data).ProduceQueue.Peek ().resID == resId) {
								KeepInScreen (item, Vector3.zero);
								item.OnTap (null);
								return;
							}
						}
						foreach (Building item in BuildingManager.Instance.GetBuildingsByConfigId (build.config.Id)) {
							if (((ProductionBuildingData)item.data).CurrentState == ProductionState.Full) {
								KeepInScreen (item, Vector3.zero);
								item.OnTap (null);
								return;
							}
						}
                        FarmNewTool.Instance.Close();
                        FarmNewTool.Instance.Open(build);
                    }
				} else {
					// Non-field buildings close the tool, finish the resource, stop the animation
					// and ticking, and then fire the task events.
					FarmNewTool.Instance.Close ();
					data.FinishRes ();
					data.EndTime = info.Get ("endTime").GetLong ();
					build.StopAnimation ();
					data.CalculateTime ();
					data.StopTick ();
					TaskEventManager.Instance.OnReapResources (info.Get ("resource").GetInt (), info.Get ("num").GetInt ());
					TaskEventManager.Instance.OnReap (build.ID);
				}
			}
		}
	}
}
