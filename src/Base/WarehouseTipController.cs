/*
 * Shows a single warehouse-full popup built on ResListPanelController, with the warehouse's name
 * and icon and a confirm button. Create does nothing while a popup is already open, because
 * Instance stays set until OnDestroy. Confirming closes the popup on the world map; anywhere else
 * it closes all UI and opens that building's warehouse.
 */
using UnityEngine;

namespace Base {
	public class WarehouseTipController : ResListPanelController {
		private static WarehouseTipController Instance;
		
		private Building build;

		public WarehouseTipController(LSharpBehavior behavior) : base(behavior) {
			
			Instance = this;
			
			// The inherited resource list is emptied and the cost table hidden; only the icon,
			// texts and confirm button stay in use.
			resGrid.Resize(0);
			warehouseIcon.gameObject.SetActive(true);
			costTable.gameObject.SetActive(false);
			EventDelegate.Add(confirmBtn.onClick, OnConfirmClick);
			
			content.text = LanguageTool.GetText("warehouse_tip_content");
			btnLabel.text = LanguageTool.GetText("warehouse_tip_confirm");
			
			AudioManager.Instance.PlaySound("warehouse_full");
		}
		
		public static void Create(Building build) {
			if (Instance != null) {
				return;
			}
			GameObject ob = ResListPanelController.Create();
			LSharpBehavior behavior = LSharpHelper.AddLSharp<LSharpBehavior>(ob, "WarehouseTipController", true);
			WarehouseTipController controller = (WarehouseTipController)behavior.GetController();
			controller.Set(build);
		}

		public override void OnDestroy() {
			Instance = null;
			base.OnDestroy();
		}
		
		public void Set(Building build) {
			this.build = build;
			// The localized title is a format string filled with the warehouse's localized name,
			// looked up by building config id.
			title.text = string.Format(LanguageTool.GetText("warehouse_tip_title"), LanguageTool.GetText(string.Format("warehouse_title_{0}", build.config.Id)));
            warehouseIcon.spriteName = build.config.Id.ToString();
            warehouseIcon.MakePixelPerfect();
		}
		
		private void OnConfirmClick() {
			if (WorldMapManager.Instance.InWorldMap) {
				GetComponent<UIComponent>().End();
			}
			else {
				// Outside the world map, all UI is closed before the building's warehouse is
				// opened, with true as the second argument.
				UIManager.GetInstance().CloseAllUI(1);
				((WarehouseBuilding)build.bd).OpenWarehouse(build, true);
			}
		}
	}
}
