/*
 * Runs the warehouse panel, which has two tabs: one lists stored resources with a fill bar, the
 * other offers the capacity upgrade. Create instantiates the panel and calls Set, which gathers
 * the resources the warehouse holds, fills in the titles and icon, calls Refresh and opens the
 * requested tab. Refresh redraws the fill bar, the upgrade description and both grids from
 * buildingData. The upgrade button checks the cost and sends the level-up command; the server's
 * reply deducts the cost, levels the building, refreshes the panel and switches back to the
 * resource tab.
 */
using UnityEngine;
using System.Collections.Generic;
using BJFramework;
using Basic;

namespace Base
{
    public class WarehousePanelController : LMonoBehaviour
    {
		private const string GUI_PATH = "WarehousePanel";
		public static WarehousePanelController Instance;

        /// <summary>
        /// Resources of this warehouse that the player holds; resConfigListCanStore is its storable
        /// subset and drives the item grid.
        /// </summary>
        private List<ResourcesConfig> resConfigList = new List<ResourcesConfig>();
        private List<ResourcesConfig> resConfigListCanStore = new List<ResourcesConfig>();

		private GameObject warehousePanel;
		private BJLanguageTextPair warehouse_Up_Max_Level;
		private UILabel pbValue;
		private UIProgressBar pb;
		private UIGridEx warehouseItemGrid;
		private GameObject maxWarning;
		private BJLanguageTextPair maxLabel;
		
		private GameObject upPanel;
		private UIGridEx upCostGrid;
		private GameObject upDesc;
		private UILabel upToNum;
		private UILabel upFromNum;
		
		private UIButton upPanelBtn;
		private UIButton warehouseBtn;
		
		private WarehouseBuildingData buildingData;

        public WarehousePanelController(LSharpBehavior behavior) : base(behavior)
        {
			Instance = this;
			
			warehousePanel = mBehavior.GetCtrl("Warehouse");
			upPanel = mBehavior.GetCtrl("Up");

			UILabel titleLabel = mBehavior.GetLabel("Warehouse_Up_Title");
			titleLabel.text = LanguageTool.GetText("warehouse_up_title");
			UIHelper.SetRedTitleLabel(titleLabel);

			UILabel upLabel = mBehavior.GetLabel("Up_Btn_Label");
			upLabel.text = LanguageTool.GetText("warehouse_up_title");
			UIHelper.SetGreenBtnLabel(upLabel);

			mBehavior.GetTextPair("Warehouse_Info_ProgressBar_Desc").Refresh();
			maxLabel = mBehavior.GetTextPair("Warehouse_ProgressBar_Max");
			maxLabel.Replace("progressbar_max");

			warehouse_Up_Max_Level = mBehavior.GetTextPair("Warehouse_Up_Max_Level");
			warehouse_Up_Max_Level.Refresh();
			
			pbValue = mBehavior.GetLabel("WP_Value");
			pb = mBehavior.GetCtrl("Warehouse_ProgressBar").GetComponent<UIProgressBar>();
			warehouseItemGrid = mBehavior.GetChildComponent<UIGridEx>("Warehouse_Item_Grid");
			maxWarning = mBehavior.GetCtrl("WP_Max");
			
			upCostGrid = mBehavior.GetCtrl("Up_Cost_Grid").GetComponent<UIGridEx>();
			upDesc = mBehavior.GetCtrl("Up_Desc");
			upToNum = mBehavior.GetLabel("Up_Desc_To_Num");
			upFromNum = mBehavior.GetLabel("Up_Desc_From_Num");
			
			upPanelBtn = mBehavior.GetBtn("UpPanelBtn");
			warehouseBtn = mBehavior.GetBtn("WarehouseBtn");
			
			// Grid slots are filled through these callbacks, which read the lists and building
			// data assigned later in Set.
			warehouseItemGrid.onInitializeItem = OnInitWarehouseItem;
			upCostGrid.onInitializeItem = OnInitUpItem;
			
			EventDelegate.Add(mBehavior.GetBtn("Up_Btn").onClick, OnUpBtnClick);
			EventDelegate.Add(upPanelBtn.onClick, OnUpPanelBtnClick);
			EventDelegate.Add(warehouseBtn.onClick, OnWarehouseBtnClick);

			mBehavior.GetLabel("UpPanelBtn_Name").text = LanguageTool.GetText("level_up_label");
        }

		public static void Create(Building building, bool upActive = false)
		{
			GameObject gameObject = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
            // The close-up offset's x is -1 for the building with config id 8000 and 1 for every
            // other building.
            gameObject.GetComponent<CloseUpMaskLayerProducer>().buildOffset = new Vector3(building.config.Id == 8000 ? -1 : 1, 1, 0);

            WarehousePanelController controller = LSharpHelper.GetLSharp<WarehousePanelController>(gameObject);
			controller.Set(building, upActive);
		}

		/// <summary>
		/// Puts the building back into its looping idle animation once the panel closes.
		/// </summary>
		public override void OnDestroy() {
			base.OnDestroy();
			buildingData.build.PlayLoopAnimation("idle");
		}
		
		private void Set(Building building, bool upActive)
		{
			buildingData = (WarehouseBuildingData)building.data;
			resConfigList = ResourcesManager.Instance.GetResourcesByWarehouse(buildingData.ConfigId);
			// Drops resources the player holds none of, so empty entries never take a grid slot or
			// add to the fill count.
			resConfigList.RemoveAll(config => KnapsackManager.Instance.GetItem(config.Id).GetNum() <= 0);
			resConfigListCanStore = new List<ResourcesConfig>();
			for (int i=0; i<resConfigList.Count; i++) {
				if (resConfigList[i].IsCanStore) {
					resConfigListCanStore.Add(resConfigList[i]);
				}
			}

			UILabel btnLabel = mBehavior.GetLabel("WarehouseBtn_Name");

			string labelStr = LanguageTool.GetText(string.Format("warehouse_title_{0}", buildingData.ConfigId));
			mBehavior.GetLabel("Warehouse_Title").text = labelStr;
			btnLabel.text = labelStr;

            UISprite wareHouseIconSprite = mBehavior.GetSprite("WarehouseIcon");
            wareHouseIconSprite.spriteName =  buildingData.ConfigId.ToString();
            wareHouseIconSprite.MakePixelPerfect();
          
			Refresh();
			
			// upActive opens the upgrade tab first; otherwise the resource tab is shown.
			if (upActive) {
				OnUpPanelBtnClick();
			}
			else {
				OnWarehouseBtnClick();
			}
		}
		
		private void OnInitWarehouseItem(GameObject ob, int index)
		{
			KnapsackItemController controller = LSharpHelper.GetLSharp<KnapsackItemController>(ob);
			controller.SetDetailType(ItemDetailController.ItemDetailType.Warehouse);
			// The grid has at least 9 slots, so indices past the storable list show empty slots.
			if (index < resConfigListCanStore.Count && resConfigListCanStore[index].IsCanStore) {
				controller.Refresh(KnapsackManager.Instance.GetItem(resConfigListCanStore[index].Id), true);
			} else {
				controller.RefreshNull();
			}
		}
		
		private void OnInitUpItem(GameObject ob, int index)
		{
			KnapsackItemController controller = LSharpHelper.GetLSharp<KnapsackItemController>(ob);
			controller.SetDetailType(ItemDetailController.ItemDetailType.Warehouse);
			// The upgrade grid is sized to the cost item count in Refresh, so each index maps to
			// one cost item.
			controller.RefreshCost2(buildingData.Cost.GetItems()[index]);
		}

		public void Refresh()
		{
			// The fill bar compares the weighted count with current capacity: 60 weighted units in
			// a capacity of 100 shows 60/100 and a bar value of 0.6. The max warning appears once
			// the count reaches capacity.
			int resCount = GetResCount();
			int space = buildingData.CurrentCapacity;
			pbValue.text = string.Format("{0}/{1}", resCount, space);
			pb.value = (float)resCount/space;
			maxWarning.SetActive(resCount >= space);
			maxLabel.Active(resCount >= space);
			
			if (buildingData.IsMaxLevel()) {
				upDesc.SetActive(false);
				warehouse_Up_Max_Level.Active(true);
				upCostGrid.gameObject.SetActive(false);
			}
			else {
				warehouse_Up_Max_Level.Active(false);
				upDesc.SetActive(true);
				upFromNum.text = buildingData.CurrentCapacity.ToString();
				upToNum.text = buildingData.NextCapacity.ToString();
			}

			// Keeps at least 9 slots, so a nearly empty warehouse still shows a full grid; the
			// first-refresh flag is passed to Resize once and then cleared.
			int gridCount = Mathf.Max(resConfigListCanStore.Count,9);
			warehouseItemGrid.Resize(gridCount, _isFirstRefresh);
			_isFirstRefresh = false;
			upCostGrid.Resize(buildingData.Cost.GetItems().Count);

            // Checked without tips, only to pulse the upgrade tab button when the upgrade is
            // affordable.
            if (UpEnable(false)) {
                upPanelBtn.GetComponent<Animation>().Play();
            }
		}

		private int GetResCount()
		{
			int num = 0;
			foreach (ResourcesConfig config in resConfigList) {
				if (!config.IsCanStore) {
					continue;
				}
				// Each unit counts as CanStore units of space, the same weighting WarehouseManager
				// uses for its space check.
				num += KnapsackManager.Instance.GetItemNum(config.Id) * config.CanStore;
			}

			return num;
		}

		private bool _isFirstRefresh = true;
		/// <summary>
		/// True when the building is below max level and the cost check passes; SendUpCommand is
		/// handed to CostCheck as its callback.
		/// </summary>
		private bool UpEnable(bool costTip)
		{
			return !buildingData.IsMaxLevel() && RewardManager.Instance.CostCheck(buildingData.Cost, costTip, SendUpCommand);
		}
		
		private void OnUpBtnClick()
		{
			if (UpEnable(true)) {
				SendUpCommand();
			}
		}
		
		private void SendUpCommand()
		{
			// Asks the server to level up this building by id; nothing changes locally until
			// OnUpSuccess runs.
			SocketNetCommand command = new SocketNetCommand((short)21002, OnUpSuccess);
			command.AddField("id", buildingData.build.ID);
			SocketDelayManager.Instance.SendDelay(command, false);
		}
		
		private void OnUpSuccess(JsonValue json)
		{
			// The cost is deducted locally first, and Refresh runs only after LevelUp, so the
			// panel shows the new capacity and cost.
			RewardManager.Instance.ProcessCurrency(null, buildingData.Cost);
			buildingData.LevelUp();
			AudioManager.Instance.PlaySound("warehouse_up");
			Refresh();
			OnWarehouseBtnClick();
		}
		
		/// <summary>
		/// The two tab methods mirror each other: the button for the hidden tab stays visible and
		/// the button for the shown tab is hidden.
		/// </summary>
		private void OnUpPanelBtnClick()
		{
			upPanelBtn.gameObject.SetActive(false);
			warehouseBtn.gameObject.SetActive(true);
			warehousePanel.SetActive(false);
			upPanel.SetActive(true);
		}
		
		private void OnWarehouseBtnClick()
		{
			upPanelBtn.gameObject.SetActive(true);
			warehouseBtn.gameObject.SetActive(false);
			warehousePanel.SetActive(true);
			upPanel.SetActive(false);
		}
    }
}
