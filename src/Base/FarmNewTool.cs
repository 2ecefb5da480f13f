/*
 * Runs the pop-up that follows a tapped production building whose config type is 2. When the
 * building is idle it lists resources to drag out, when finished it offers one reap icon, and
 * while producing it shows a progress item with speed-up buttons. Open fills the drag container
 * through arcGrid.onInit callbacks and subscribes to the building's onTick, and drops end in
 * FarmBuilding produce or reap commands. The build field is non-null only while the pop-up is
 * open, and Close clears it along with the tick subscription.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Base
{
	public class FarmNewTool: LMonoBehaviour, IBuildingTool
	{
		private Building build;
		private FarmBuilding farmBuild;

		private FollowTarget follow;

		private FlashItem flashItem;
		private FieldFlashItem fieldFlashItem;
		private GameObject farmObj, reapObj;
		private DragContainer dragContainer;

		private List<ResourcesConfig> openRes;

		public FarmNewTool(LSharpBehavior behavior) : base(behavior) {
			Instance = this;

			follow = GetComponent<FollowTarget>();

			dragContainer = LSharpHelper.GetLSharp<DragContainer>(
				behavior.GetCtrl("DragContainer"));

			farmObj = behavior.GetCtrl("KnapDragItem");
			farmObj.SetActive(false);

			reapObj = behavior.GetCtrl("IconDragItem");
			reapObj.SetActive(false);

			flashItem = LSharpHelper.GetLSharp<FlashItem>(behavior.GetCtrl("FlashItem"));
			fieldFlashItem = LSharpHelper.GetLSharp<FieldFlashItem>(behavior.GetCtrl("FieldFlashItem"));

			// Every container resize re-runs OnResize, which keeps the building on screen with
			// room for the pop-up.
			dragContainer.onResize += OnResize;

			Close();
		}

		public static FarmNewTool Instance {
			get;
			private set;
		}

		public ProductionBuildingData ProductData {
			get;
			protected set;
		}

		private FarmBuilding FarmBuild {
			get {
				if (farmBuild == null)
					farmBuild = (FarmBuilding)BuildingDefinition.Get(2);
				return farmBuild;
			}
		}
		
		public void Open(Building target){
			BuildingToolsController.Instance.Add(this);
			//已打开，相同的关闭
			if (build != null || target.config.Type != 2) {
				Close();
				return;
			}

			gameObject.SetActive(true);
			build = target;
			ProductData = (ProductionBuildingData)build.data;
			follow.Target = build.transform;

			openRes = build.config.GetOpenRes(PlayerLevelManager.Instance.GetCurrentLevel(), true);

			dragContainer.Clear();
			flashItem.Enabled = fieldFlashItem.Enabled = false;
			dragContainer.gameObject.SetActive(true);
			// Idle builds one drag item per open resource, each filled by OnFarmInit for its
			// index. Finish builds a single reap icon. Any other state hides the container and
			// leaves the progress item to OnTick.
			if (ProductData.CurrentState == ProductionState.Idle) {
				dragContainer.arcGrid.onInit = OnFarmInit;
				dragContainer.AddChild(farmObj, openRes.Count);
				dragContainer.Reposition();
			}
			else if (ProductData.CurrentState == ProductionState.Finish) {
				dragContainer.arcGrid.onInit = OnReapInit;
				dragContainer.AddChild(reapObj);
				dragContainer.Reposition();
			}
			else {
				dragContainer.gameObject.SetActive(false);
			}

			if (ProductionBuilding.IsField(ProductData.ConfigId)) {
				fieldFlashItem.onClick = (type) => {
					FarmBuild.OnComplete(build, type);
				};
			}
			else {
				// The plain item's diamond argument is ignored, so completion is always reported
				// as type 0, while the field item forwards 0 or 1 from its buttons.
				flashItem.onClick = (diamondNum) => {
					FarmBuild.OnComplete(build, 0);
				};
			}

			ProductData.onTick += OnTick;
			// Called once right away so the progress item shows without waiting for the next tick.
			OnTick(ProductData);

			// The Vector4 passes the room needed around the pop-up. For extents (100, 40) the
			// plain item yields (100, 100, 80, 40), and OnResize trims z by 28 to 52. The field
			// item yields (100, 100, 120, 160), and z is trimmed by 70 to 50.
			if (flashItem.gameObject.activeInHierarchy) {
				Vector3 flashExtent = flashItem.GetComponent<UIWidget>().CalculateBounds().extents;
				OnResize(new Vector4(flashExtent.x, flashExtent.x, flashExtent.y * 2, flashExtent.y));
			}

			if (fieldFlashItem.gameObject.activeInHierarchy) {
				Vector3 flashExtent = fieldFlashItem.GetComponent<UIWidget>().CalculateBounds().extents;
				OnResize(new Vector4(flashExtent.x, flashExtent.x, flashExtent.y * 3, flashExtent.y * 4));
			}

			MainUIController.Instance.ReviseDropRoot(true);
			MultiTouch.Instance.cameraMove.AddDragEventHandler(CloseAndHide);
		}

		private void OnResize(Vector4 bounds) {
			bounds.z = ProductionBuilding.IsField(build.config.Id) ? bounds.z - 70 : bounds.z - 28;
			MultiTouch.Instance.cameraMove.KeepInScreen(
				build.transform, 
				bounds, 
				GlobalConfig.ScreenClip
				);
		}
		
		private void OnFarmInit(GameObject go, int index) { 
			KnapDragItem item = LSharpHelper.GetLSharp<KnapDragItem>(go);
			int id = openRes[index].Id;
			item.gameObject.name = id.ToString();
			item.Refresh(id);
			// Entries whose OpenLevel is above the player's level still appear but cannot be
			// dragged.
			item.DragEnable = openRes[index].OpenLevel <= PlayerLevelManager.Instance.GetCurrentLevel();
			item.onDragStart = OnFarmDragStart;
			item.onDragDropEnd = OnFarmDragDropEnd;
		}
		
		private void OnReapInit(GameObject go, int index) {
			IconDragItem item = LSharpHelper.GetLSharp<IconDragItem>(go);
			item.Refresh(GlobalFormat.BuildReapSprFormat(build.config.Id), true);
			item.onDragStart = OnReapDragStart;
			item.onDragDropEnd = OnReapDragDropEnd;
		}
		
		/// <summary>
		/// Uses Close rather than CloseAndHide, so the building stays selected during the drag.
		/// Long press stays off until the drop ends.
		/// </summary>
		private void OnFarmDragStart(int resId) {
			BuildingManager.Instance.LongPressStatus = false;
			FarmBuild.RegResId = resId;
			Close();
		}
		
		private void OnFarmDragDropEnd() {
			BuildingManager.Instance.LongPressStatus = true;

			FarmBuild.SendProduceCommand();
						
			if (MultiTouch.Instance.Reg != null && MultiTouch.Instance.isDraggingBuild) {
				MultiTouch.Instance.isDraggingBuild = false;				
			}
		}
		
		/// <summary>
		/// BuildType must be read before CloseAndHide, because Close sets build to null.
		/// </summary>
		private void OnReapDragStart(int resId) {
			FarmBuild.BuildType = build.config.Id;
			CloseAndHide();
		}
		
		private void OnReapDragDropEnd() {
			FarmBuild.SendReapCommand();

			if (MultiTouch.Instance.Reg != null && MultiTouch.Instance.isDraggingBuild) {
				MultiTouch.Instance.isDraggingBuild = false;				
			}
		}
		
		private void OnTick(ProductionBuildingData buildData) {
			// Ticks from any other building's data, or with nothing queued, are ignored. Otherwise
			// the head of the produce queue supplies the name and total time, and a countdown of
			// zero closes the tool.
			if (ReferenceEquals(build, buildData.build) && ProductData.ProduceQueue.Count > 0) {
				ResourcesConfig resConfig = 
					ResourcesManager.Instance.GetResourcesConfigById(ProductData.ProduceQueue.Peek().resID);
				
				if (ProductionBuilding.IsField(ProductData.ConfigId)) {
					fieldFlashItem.Set(GlobalFormat.KnapsackItemName(resConfig.Id), ProductData.CountDown, resConfig.ProduceTime);
					dragContainer.gameObject.SetActive(false);
				}
				else {
					flashItem.Set(
						GlobalFormat.KnapsackItemName(resConfig.Id), ProductData.CountDown, resConfig.ProduceTime);
				}
				
				if (ProductData.CountDown == 0)
					Close();
			}
		}

		public new void Close() {
			//nullcheck防止主界面被关闭，无法修改turnoff值，造成touch被关闭
			if (MainUIController.Instance != null)
				MainUIController.Instance.ReviseDropRoot(false);

			build = null;
			follow.Target = null;
			if (ProductData != null) {
				// Assigning null drops every onTick subscriber, not only this tool's OnTick.
				ProductData.onTick = null;
			}
			flashItem.Enabled = fieldFlashItem.Enabled = false;
			gameObject.SetActive(false);
			
			ItemDetailController.Hide();
		}
		
		/// <summary>
		/// Also deselects the building, which plain Close leaves selected.
		/// </summary>
		public void CloseAndHide() {
			if (build != null) {
				((FarmBuilding)build.bd).SetSelectActive(build, false);
			}
			Close();
		}
	}
}
