/*
 * Runs the panel for choosing a building to place, with five tabs: factory, animal, decoration
 * plus festival, role and tree. Create() releases any dragged building, then shows the live panel
 * or loads its prefab. The constructor wires the tabs, opens the factory tab and sets the badges.
 * A tab click leads to RefreshCardItem, which filters and sorts building configs into _configLis.
 * The card grid then calls OnItemInitlize for each slot and reads that list by index. While the
 * panel is shown, map taps are blocked through MultiTouch.CanTap; hiding or destroying the panel
 * restores them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
    /// <summary>
    /// UI 创建建筑栏
    /// </summary>
    public class CreateBuildingPanelController : LMonoBehaviour
    {
        private const string GUI_PATH = "CreateBuildingPanel";
        /// <summary>
        /// Set by the constructor and cleared in OnDestroy. Create uses it to decide between
        /// reactivating the panel and loading a new one.
        /// </summary>
        public static CreateBuildingPanelController Instance;

        public CreateBuildingPanelController(LSharpBehavior behavior): base(behavior)
        {
            Instance = this;
            // A building still being created on the build plate is removed with DestryBuild before
            // the panel takes over. Each link of the chain is null-checked first.
            if(MultiTouch.Instance.Reg != null && BuildPlateController.Instance != null && BuildPlateController.Instance.building != null && BuildPlateController.Instance.building.IsCreate)
            {
                BuildPlateController.Instance.building.DestryBuild();
            }
            factoryNotify = mBehavior.GetLabel("Info_Btn1_Notify_Value");
            factoryBtn = mBehavior.GetBtn("Info_Btn1");
            farmNotify = mBehavior.GetLabel("Info_Btn2_Notify_Value");
            farmBtn = mBehavior.GetBtn("Info_Btn2");
            decorationNotify = mBehavior.GetLabel("Info_Btn3_Notify_Value");
            decorationBtn = mBehavior.GetBtn("Info_Btn3");
            roleNotify = mBehavior.GetLabel("Info_Btn4_Notify_Value");
            roleBtn = mBehavior.GetBtn("Info_Btn4");
            treeNotify = mBehavior.GetLabel("Info_Btn5_Notify_Value");
            treeBtn = mBehavior.GetBtn("Info_Btn5");
            mCardGrid = mBehavior.GetCtrl("Info_CardScrollView_Grid").GetComponent<UIGridEx>();
            // The grid calls OnItemInitlize for each slot it fills, so _configLis must already
            // hold the current tab's list when Resize runs.
            mCardGrid.onInitializeItem = OnItemInitlize;
            // Each tab passes its building types. The decoration tab merges Decoration and
            // Festival into one list, and RefreshCardItem tells tabs apart by the first type only.
            EventDelegate.Add(factoryBtn.onClick, () => RefreshCardItem(new BuildingType[] { BuildingType.Factory }));
            EventDelegate.Add(farmBtn.onClick, () => RefreshCardItem(new BuildingType[] { BuildingType.Animal }));
            EventDelegate.Add(decorationBtn.onClick, () => RefreshCardItem(new BuildingType[] { BuildingType.Decoration, BuildingType.Festival}));
            EventDelegate.Add(roleBtn.onClick, () => RefreshCardItem(new BuildingType[] { BuildingType.Role }));
            EventDelegate.Add(treeBtn.onClick, () => RefreshCardItem(new BuildingType[] { BuildingType.Tree }));
            // Invokes the factory tab's click handler directly, so the panel opens with the
            // factory list built before the badge counts are set.
            EventDelegate.Execute(factoryBtn.onClick);
            Notify();
            mBehavior.GetChildComponent<Animation>("BG").Play();
        }

        /// <summary>
        /// Before showing the panel, any building held by MultiTouch is released. The panel is then
        /// reactivated if an instance exists, or created from the GUI_PATH prefab.
        /// </summary>
        public static void Create()
        {
            if (MultiTouch.Instance.Reg != null)
            {
                MultiTouch.Instance.Reg.GetComponent<MultiTouchItem>().OnRelease(null); //在卡片中创建建筑 取消所有已被拖拽的建筑
            }
            if (Instance != null)
                Instance.SetActive(true);
            else
                AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
        }

        public override void OnDestroy()
        {
            Instance = null;
            base.OnDestroy();
            // Re-enables the map taps that SetActive(true) blocked, then refreshes the building
            // notifications.
            MultiTouch.Instance.CanTap = true;
            BuildingManager.Instance.Notify();
        }

        /// <summary>
        /// Toggles the panel and its mask layer together. It rebuilds the cards from the list
        /// already in _configLis without re-filtering or re-sorting. It also refreshes the badges
        /// and blocks map taps while the panel is visible.
        /// </summary>
        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
            gameObject.GetComponent<MaskLayerProducer>().SetActive(active);
            mCardGrid.DestroyChildren();
            mCardGrid.Resize(_configLis.Count, false);
            Notify();
            MultiTouch.Instance.CanTap = !active;
        }

        void Notify()
        {
            SetNotify(factoryNotify, BuildingManager.Instance.CheckNotifyFactory());
            SetNotify(farmNotify, BuildingManager.Instance.CheckNotifyAnimal());
            SetNotify(decorationNotify, BuildingManager.Instance.CheckNotifyDecoration());
            SetNotify(roleNotify, BuildingManager.Instance.CheckNotifyRole());
            SetNotify(treeNotify, BuildingManager.Instance.CheckNotifyField());
        }

        void SetNotify(UILabel label, int value)
        {
            label.text = value.ToString();
            // A count of zero or less hides the badge by scaling it to zero; the text is still
            // written.
            label.transform.localScale = value > 0 ? Vector3.one : Vector3.zero;
        }

        void RefreshCardItem(BuildingType[] typeList)
        {
            // Clicking the tab already shown does nothing, so its list and animation are not
            // rebuilt.
            if(currentBuildingType == typeList[0]) { return;}

            currentBuildingType = typeList[0];
            _configLis.Clear();
            foreach (BuildingType item in typeList)
            {
                // Opening the animal or factory tab sets the matching review flag on
                // BuildingManager.
                if(item == BuildingType.Animal) BuildingManager.Instance.AnimalReview = true;
                else if(item == BuildingType.Factory) BuildingManager.Instance.FactoryReview = true;
                _configLis.AddRange(BuildingManager.Instance.GetBuildingConfigsByType(item));
                // Cards that cannot be moved are dropped. Cards marked HideIfZero whose collect
                // count is zero are dropped too.
                _configLis.RemoveAll(c => !c.CanMove);
                _configLis.RemoveAll(c => c.HideIfZero && BuildingManager.Instance.GetCollectNumByConfigId(c.Id) == 0);
            }
         	
            // The sort order is as follows. Cards at their build limit for the player's level go
            // last, and two such cards are ordered by the level that next opens them, ascending.
            // Then the rule on collect counts applies, then a higher Sort value, then a higher
            // Type. Role cards then compare affordability, and the lower Id comes last as the
            // tiebreak.
            _configLis.Sort((x, y) =>
                            {
                				if (x == y) return 0;
							    var xCount = BuildingManager.Instance.GetBuildingsByConfigId(x.Id).Count;
							    var xLimit = PlayerLevelManager.Instance.currentConfig.GetBuildLimitCountById(x.Id);
							    var xMax = xCount >= xLimit;
							    var yCount = BuildingManager.Instance.GetBuildingsByConfigId(y.Id).Count;
							    var yLimit = PlayerLevelManager.Instance.currentConfig.GetBuildLimitCountById(y.Id);
							    var yMax = yCount >= yLimit;
							    if (xMax && yMax)
                                {
                                    return PlayerLevelManager.Instance.GetNextBuildOpenLevel(x.Id) - PlayerLevelManager.Instance.GetNextBuildOpenLevel(y.Id);
                                }
                                if (xMax) return 1;
                                if (yMax) return -1;
                                var xFarm = BuildingManager.Instance.GetCollectNumByConfigId(x.Id);
                                var yFarm = BuildingManager.Instance.GetCollectNumByConfigId(y.Id);
                                // When exactly one of the two collect counts is zero, the card
                                // whose count is positive goes first; for example, counts 3 and 0
                                // return -1 for x.
                                if (xFarm != yFarm && xFarm*yFarm == 0)
                                {
                                    return xFarm > 0 ? -1 : 1;
                                }
                                if(x.Sort != y.Sort)return y.Sort - x.Sort;
                                if(x.Type != y.Type)return y.Type - x.Type;
								if(currentBuildingType == BuildingType.Role)
								{
									// Role cards test whether the cost of building one more copy
									// (current count + 1) can be paid, with false passed to
									// CostCheck. Affordable cards come first.
									var xBool = RewardManager.Instance.CostCheck(x.GetCostInfoByNum(xCount + 1), false);
									var yBool = RewardManager.Instance.CostCheck(y.GetCostInfoByNum(yCount + 1), false);
									if(xBool != yBool)return xBool ? -1 : 1;
								}
								return x.Id - y.Id;
							});
            // _isSecond is set only by the first refresh, so only the second refresh destroys the
            // old cards before refilling. The flag is then cleared, and later refreshes rely on
            // Resize alone.
            if(_isSecond)
            {
                mCardGrid.DestroyChildren();
                _isSecond = false;
            }
            mCardGrid.Resize(_configLis.Count, true, false);
            
            // The list entry animation plays only on the first refresh.
            if (_isFirstInit)
            {
                mCardGrid.GetComponent<UIListAnim>().StartAnim(0.0f);
                _isFirstInit = false;
                _isSecond = true;
            }
        }

        void OnItemInitlize(GameObject obj, int index)
        {
            // Fills the card at this slot from the sorted list and names its object after the
            // config Id.
            LSharpHelper.GetLSharp<BuildingCardItem>(obj).Refresh(_configLis[index]);
            obj.name = _configLis[index].Id.ToString();
        }

        #region 筛选排序卡片

        /// <summary>
        /// The first type of the tab shown. RefreshCardItem compares it to skip repeat clicks, and
        /// the sort uses it to pick the Role rule.
        /// </summary>
        private BuildingType currentBuildingType;

        private List<BuildingConfig> _configLis = new List<BuildingConfig>();
        #endregion

        private UILabel factoryNotify;
        private UIButton factoryBtn;

        private UILabel farmNotify;
        private UIButton farmBtn;

        private UILabel decorationNotify;
        private UIButton decorationBtn;

        private UILabel roleNotify;
        private UIButton roleBtn;

        private UILabel treeNotify;
        private UIButton treeBtn;

        private UIGridEx mCardGrid;
        private bool _isFirstInit = true;
        private bool _isSecond = false;
    }
}
