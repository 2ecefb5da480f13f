/*
 * Production panel for a factory building: it shows the production queue, a scrolling carousel of
 * producible resources, and the materials needed for the centered resource. Create builds the
 * panel and calls Refresh. On first use Refresh collects the open buildings of the same type for
 * the prev/next buttons; each time it rebuilds the queue boxes and the carousel and subscribes to
 * the building data's events. Centering a carousel item runs OnCenter, which fills the material
 * grid. Dropping a material onto a queue box runs OnMaterialDragDropRelease, which checks queue
 * space, level and cost before queuing production. RestartRefresh unsubscribes the old data before
 * switching buildings, and OnDestroy unsubscribes the current one.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

namespace Base
{
    public class ProductionPanelController : LMonoBehaviour
    {
        private const string GUI_PATH = "ProductionPanel";
        private const int DEALY_TIME = 3;
        /// <summary>
        /// Set to the most recently constructed panel.
        /// </summary>
        static public ProductionPanelController Instance;

        /// <summary>
        /// Data of the building now shown; the event handlers compare against its build so that
        /// other buildings are ignored.
        /// </summary>
        private FactoryBuildingData buildData;

        private UILabel titleLabel;

        private UILabel resNum;
        private UILabel resName;
        private UILabel resTime;
        private UILabel resLock;
        public GameObject CenterResObj { get; private set; }

        private UIScrollView productionSV;
        /// <summary>
        /// Starting scroll position and clip offset, saved in the constructor and restored by
        /// RestartRefresh so each building's carousel starts from the same place.
        /// </summary>
        private Vector3 localPosSV;
        private Vector2 offsetSV;
        private UIGrid productionGrid;
        private UICenterOnChild productionCenter;
        private Transform productionGridCenter;
        private UIGrid materialGrid;
        private UIGrid queueGrid;

        /// <summary>
        /// A drop counts as a queue drop only on an object whose name contains this text.
        /// </summary>
        public const string TOUCH_BOX_NAME = "Touch_Box";
        private UILabel tipsLabel;

        private UIButton prevBtn;
        private UIButton nextBtn;
        /// <summary>
        /// Index into buildList of the building now shown.
        /// </summary>
        private int buildIndex;
        private List<Building> buildList;
        private List<BoxItem> boxItemList = new List<BoxItem>();
        private List<MaterialItem> materialList = new List<MaterialItem>();
        private ProductionItem centerResItem;
        /// <summary>
        /// Carousel object that is now scaled up as the centered one.
        /// </summary>
        private GameObject centerObj;

        public ProductionPanelController(LSharpBehavior behavior)
            : base(behavior)
        {
            Instance = this;

            titleLabel = mBehavior.GetLabel("BG_Top_Anim_Title");

            productionSV = behavior.GetScrollView("Info_ProductionScrollView");
            localPosSV = productionSV.transform.localPosition;
            offsetSV = productionSV.panel.clipOffset;

            productionGrid = behavior.GetGrid("Info_ProductionGrid");
            productionCenter = productionGrid.GetComponent<UICenterOnChild>();
            productionGridCenter = mBehavior.GetCtrl("Info_ProductionGridCenter").transform;

            materialGrid = behavior.GetGrid("Info_MaterialGrid");

            CenterResObj = behavior.GetCtrl("Info_CenterRes");
            resNum = behavior.GetLabel("Info_CenterResNum");
            UIHelper.SetBlueOutlineLabel(resNum);
            resName = behavior.GetLabel("Info_CenterResName");
            UIHelper.SetBrownLabel(resName);
            resTime = behavior.GetLabel("Info_CenterResTime");
            UIHelper.SetBrownLabel(resTime);
            resLock = behavior.GetLabel("Info_CenterResLock");
            UIHelper.SetBrownLabel(resLock);
            resLock.enabled = false;

            tipsLabel = behavior.GetLabel("Info_Tips");
            tipsLabel.enabled = false;

            queueGrid = behavior.GetGrid("Info_QueueGrid");

            prevBtn = behavior.GetBtn("Info_Btn_L");
            nextBtn = behavior.GetBtn("Info_Btn_R");

            EventDelegate.Add(prevBtn.onClick, OnPrevClick);
            EventDelegate.Add(nextBtn.onClick, OnNextClick);

            // Each time the material grid is laid out, the curve positions of its items are worked
            // out again.
            materialGrid.onReposition = RefreshMaterialItem;

            // Dragging the touch area hides the centered resource details until another item is
            // centered.
            UIEventListener.Get(behavior.GetCtrl("Info_Touch")).onDragStart = obj =>
                {
                    CenterResObj.SetActive(false);
                };
        }

        static public void Create(FactoryBuildingData factoryBuildData)
        {
            GameObject child = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);

            ProductionPanelController productionPanelCtrl = LSharpHelper.GetLSharp<ProductionPanelController>(child);
            productionPanelCtrl.Refresh(factoryBuildData);

            CloseUpMaskLayerProducer closeUpMask = child.GetComponent<CloseUpMaskLayerProducer>();
            // Applies the same focus size rule that RestartRefresh passes to MoveTo.
            closeUpMask.focusViewSizeAdd = factoryBuildData.ConfigId == 1008 ? -10 : 0;
        }

        private void OnPrevClick()
        {
            RestartRefresh(-1);
        }

        private void OnNextClick()
        {
            RestartRefresh(1);
        }

        /// <summary>
        /// Steps through buildList with wrap-around. With 3 buildings, next from index 2 gives
        /// (2+1)%3 = 0, and prev from index 0 gives 2. It then resets the scroll view, detaches
        /// from the old building's events, moves the focus mask to the new building and refreshes.
        /// </summary>
        private void RestartRefresh(int num)
        {
            if (buildIndex + num >= 0)
            {
                buildIndex = (buildIndex + num) % buildList.Count;
            }
            else
            {
                buildIndex = buildList.Count - 1;
            }

            productionSV.transform.localPosition = localPosSV;
            productionSV.panel.clipOffset = offsetSV;

            // Without these the old building would keep updating boxes that now belong to another
            // building.
            buildData.onTick -= OnTick;
            buildData.onUnlockQueue -= OnUnlock;
            buildData.onProduceAdd -= OnProduceAdd;
            buildData.onProduceFinish -= OnProduceFinish;
            buildData.onProduceFast -= OnProduceFast;

            GetComponent<CloseUpMaskLayerProducer>().MoveTo(buildList[buildIndex].gameObject, 1f, buildList[buildIndex].config.Id == 1008 ? -10 : 0);

            productionSV.DisableSpring();

            Refresh((FactoryBuildingData)buildList[buildIndex].data);

            // This runs after Refresh, so it acts on the newly created boxes.
            for (int i = 0, icount = boxItemList.Count; i < icount; i++)
            {
                boxItemList[i].GetComponent<OpenItem>().enabled = false;
            }
        }

        private void Refresh(FactoryBuildingData factoryBuildData)
        {
            // The building list is built only on the first call; later calls from RestartRefresh
            // reuse it.
            if (buildList == null)
            {
                buildList = BuildingManager.Instance.GetBuildingsByType(factoryBuildData.build.config.Type);
                // Keeps only buildings that have been created and whose open level is reached;
                // prev/next show only when more than one remains.
                UIHelper.RemoveElements(buildList, build => !build.data.CreateFlag || build.config.OpenLevel > PlayerLevelManager.Instance.GetCurrentLevel());
                buildIndex = buildList.IndexOf(factoryBuildData.build);
                prevBtn.gameObject.SetActive(buildList.Count > 1);
                nextBtn.gameObject.SetActive(buildList.Count > 1);
            }

            buildData = factoryBuildData;

            titleLabel.text = factoryBuildData.build.config.Name;
            bool preUnlock = true;

            queueGrid.transform.DestroyChildren();
            boxItemList.Clear();
            BoxItem item = null;
            // With MaxQueue 5 and QueueCount 2, boxes 0 and 1 are unlocked and box 2 is the one
            // purchasable slot, with a price and an unlock tip. Boxes 3 and 4 stay plainly locked,
            // because preUnlock turns false after the first locked box.
            for (int i = 0, icount = factoryBuildData.build.config.MaxQueue; i < icount; i++)
            {
                bool unlock = i < factoryBuildData.QueueCount;

                item = BoxItem.Create(queueGrid.gameObject, unlock);
                item.gameObject.name += i;
                if (unlock)
                {
                    // An unlocked slot shows the resource at the same position in ProduceQueue,
                    // counted from the head, or 0 when that position is empty.
                    if (i < factoryBuildData.ProduceQueue.Count)
                        item.ResId = factoryBuildData.ProduceQueue.ToArray()[i].resID;
                    else
                        item.ResId = 0;
                    // Slot 0 holds the job in progress, so it is enlarged and clicking it speeds
                    // that job up.
                    if (i == 0)
                    {
                        item.onClick = OnFastClick;
                        item.BgScale = 1.2f;
                    }
                }
                else
                {
                    item.PreUnlock = preUnlock;
                    if (preUnlock)
                    {
                        int price = factoryBuildData.build.config.GetDiamondByQueue(i);
                        item.Diamond = price;
                        item.onClick = () => OnTipsUnlock(price);
                        preUnlock = false;
                    }
                }
                // Staggers the boxes by a delay of 0.05 times the slot index.
                item.AddDelay(0.05f * i);
                boxItemList.Add(item);
            }
            queueGrid.Reposition();

            productionGrid.transform.DestroyChildren();
            ProductionItem resItem = null;
            // A ResType of zero means none is chosen yet, so the first resource becomes the
            // default. The loop stops right after creating the first item whose open level is
            // above the player level, so at most one locked resource appears and any later ones
            // are not created.
            foreach (int resType in buildData.build.config.AllRes)
            {
                if (buildData.ResType == 0) buildData.ResType = resType;
                resItem = ProductionItem.Create(productionGrid.gameObject, resType);
                resItem.onDragStart = () =>
                    {
                        CenterResObj.SetActive(false);
                    };
                resItem.gameObject.AddComponent<CurveHelper>().Set(productionGridCenter, 319, false, resItem.UpdateAlpha);
                if (buildData.ResType == resType)
                {
                    centerResItem = resItem;
                    OnCenter(resItem.gameObject);
                }
                if (resItem.ResConfig.OpenLevel > PlayerLevelManager.Instance.currentLevel)
                {
                    break;
                }
            }
            productionGrid.Reposition();

            productionCenter.onCenter += OnCenter;

            // These handlers are removed in RestartRefresh or OnDestroy.
            factoryBuildData.onTick += OnTick;
            factoryBuildData.onUnlockQueue += OnUnlock;
            factoryBuildData.onProduceAdd += OnProduceAdd;
            factoryBuildData.onProduceFinish += OnProduceFinish;
            factoryBuildData.onProduceFast += OnProduceFast;

            StartCoroutine(Wait());
        }

        /// <summary>
        /// After one frame it clicks the selected item through UICenterOnClick, so the carousel
        /// centers on it.
        /// </summary>
        private IEnumerator Wait()
        {
            yield return 1;//等待 productionSV 完全重制 否则会出现bug

            centerResItem.GetComponent<UICenterOnClick>().OnClick();
        }

        /// <summary>
        /// Opens a purchase dialog for unlocking a queue slot at the given diamond price.
        /// Confirming sends the unlock command, and OnUnlock updates the box once the data reports
        /// the unlock.
        /// </summary>
        private void OnTipsUnlock(int diamond)
        {
            CostInfo cost = new CostInfo();
            cost.AddItem(KnapsackItem.Create(102, diamond));

            BuyPanelController.Create(LanguageTool.GetText(LanguageProductionKeys.production_unlock_tips),
                                      cost,
                                      () => { ((ProductionBuilding)buildData.build.bd).SendUnlockCommand(buildData.build); });
        }

        /// <summary>
        /// Null is ignored. Shrinks the previously centered item back to scale 1, enlarges the new
        /// one to 1.35, records its resource as the building's ResType and rebuilds the material
        /// grid from the resource's cost list.
        /// </summary>
        private void OnCenter(GameObject centeredObject)
        {
            if (centeredObject == null) return;
            if (centerObj != null)
            {
                centerObj.transform.localScale = Vector3.one;
            }
            centerObj = centeredObject;
            centerObj.transform.localScale = Vector3.one * 1.35f;
            materialGrid.transform.DestroyChildren();
            materialList.Clear();

            CenterResObj.SetActive(true);
            ProductionItem centerItem = centeredObject.GetLSharp<ProductionItem>();
            buildData.ResType = centerItem.ResConfig.Id;
            // Uses the same level rule as ProductionItem; either the production time or the unlock
            // detail is shown.
            bool isUnlock = centerItem.ResConfig.OpenLevel <= PlayerLevelManager.Instance.currentLevel;
            resNum.text = KnapsackManager.Instance.GetItemNum(centerItem.ResConfig.Id).ToString();
            resName.text = centerItem.ResConfig.Name;
            resTime.enabled = isUnlock;
            resLock.enabled = !isUnlock;
            resTime.text = Timer.GetFormatCostTime(centerItem.ResConfig.ProduceTime);
            resLock.text = GlobalFormat.ResourcesUnlockDetail(centerItem.ResConfig.OpenLevel);
            MaterialItem item = null;
            // One MaterialItem for each cost entry, each carrying the centered resource id so that
            // a drop knows what to produce.
            foreach (KnapsackItem need in centerItem.ResConfig.Cost.GetItems())
            {
                item = MaterialItem.Create(materialGrid.gameObject, need, centerItem.ResConfig.Id);
                item.onDragStart = OnMaterialDragStart;
                item.onDragDropRelease = OnMaterialDragDropRelease;
                item.gameObject.AddComponent<CurveHelper>().Set(productionGridCenter, 323, true, null);
                materialList.Add(item);
            }
            materialGrid.Reposition();
        }

        private void RefreshMaterialItem()
        {
            if (materialList.Count > 0)
            {
                foreach (MaterialItem item in materialList)
                {
                    item.GetComponent<CurveHelper>().Refresh();
                }
            }
        }

        /// <summary>
        /// Makes every other material chase the dragged one at falling rates. With 3 materials the
        /// other two get 10 and 5 whichever one is dragged, so the earliest in the list follows
        /// most tightly.
        /// </summary>
        private void OnMaterialDragStart(MaterialItem materialItem)
        {
            float delay = (materialList.Count - 1) * 5;
            foreach (MaterialItem item in materialList)
            {
                if (item == materialItem) continue;
                item.Follow(materialItem, delay);
                delay -= 5;
            }
        }

        /// <summary>
        /// A full queue takes precedence over a locked resource for the tip message. Production
        /// needs the drop to land on a touch box, CheckProduce to pass, the level to be reached and
        /// the cost to be met.
        /// </summary>
        private void OnMaterialDragDropRelease(GameObject surface, int resId)
        {
            string buildCheckStr = string.Empty;
            if (!buildData.IsIdleOrBusy())
            {
                buildCheckStr = LanguageTool.GetText(LanguageProductionKeys.production_full_queue);
            }
            ResourcesConfig config = ResourcesManager.Instance.GetResourcesConfigById(resId);
            bool producedCheck = (surface != null && surface.name.Contains(TOUCH_BOX_NAME) && buildData.CheckProduce(resId));
            bool lockCheck = config.OpenLevel <= PlayerLevelManager.Instance.currentLevel;
            if (!lockCheck && string.IsNullOrEmpty(buildCheckStr))
            {
                buildCheckStr = LanguageTool.GetText(LanguageProductionKeys.production_res_lock, config.Name);
            }

            if (!string.IsNullOrEmpty(buildCheckStr))
            {
                SetTips(buildCheckStr);
            }

            // Because of &&, CostCheck runs only when the drop and level checks have passed.
            bool costCheck = producedCheck && lockCheck && RewardManager.Instance.CostCheck(config.Cost, true, () =>
                {
                    buildData.AddProduce(resId);
                    ((ProductionBuilding)buildData.build.bd).SendProduceCommand(buildData.build, resId);
                });

            // After a successful drop the materials shrink away; after a failed one they fly back
            // to their slots.
            foreach (MaterialItem item in materialList)
            {
                item.StopFollow(!costCheck);
            }

            if (costCheck)
            {
                buildData.AddProduce(resId);
                ((ProductionBuilding)buildData.build.bd).SendProduceCommand(buildData.build, resId);
            }
        }

        private void SetTips(string tipStr)
        {
            BoiTipController.Create(tipStr, buildData.build.transform);
        }

        /// <summary>
        /// Keeps slot 0 current: while something is queued it shows the remaining time and the
        /// diamond price to finish it, and with an empty queue Diamond is -1.
        /// </summary>
        private void OnTick(ProductionBuildingData data)
        {
            if (boxItemList.Count > 0)
            {
                if (buildData.ProduceQueue.Count > 0)
                {
                    ResourcesConfig config = ResourcesManager.Instance.GetResourcesConfigById(buildData.ProduceQueue.Peek().resID);
                    boxItemList[0].CountDown = buildData.CountDown;
                    boxItemList[0].Diamond = TimeCostManager.Instance.GetDiamondNumByTime(TimeCostType.Produce, buildData.CountDown);
                }
                else
                {
                    boxItemList[0].Diamond = -1;
                }
            }
        }

        /// <summary>
        /// Refreshes the newly unlocked slot. The next slot, if it is still within MaxQueue,
        /// becomes the purchasable one with its own price.
        /// </summary>
        private void OnUnlock(Building build, int index)
        {
            if (build == buildData.build)
            {
                boxItemList[index].Refresh(true);
                if (index + 1 < build.config.MaxQueue)
                {
                    boxItemList[index + 1].PreUnlock = true;
                    int price = build.config.GetDiamondByQueue(index + 1);
                    boxItemList[index + 1].Diamond = price;
                    boxItemList[index + 1].onClick = () => OnTipsUnlock(price);
                }
            }
        }

        /// <summary>
        /// Sets the slot's icon and flies it along a curved path from the centered carousel item,
        /// through the panel's position, to the box. The icon is placed at the start point before
        /// the tween begins.
        /// </summary>
        private void OnProduceAdd(Building build, int index, int resId)
        {
            if (build == buildData.build && index < boxItemList.Count)
            {
                boxItemList[index].ResId = resId;
                TweenParms parms = new TweenParms();
                parms.Prop("position", new PlugVector3Path(new [] { centerObj.transform.position, transform.position, boxItemList[index].resSpr.transform.position }, PathType.Curved));
                boxItemList[index].resSpr.transform.position = centerObj.transform.position;
                parms.Ease(EaseType.EaseInOutQuart);
                HOTween.To(boxItemList[index].resSpr.transform, 1f, parms);
            }
        }

        /// <summary>
        /// When the shown building finishes a job, this calls End on the panel's UIComponent.
        /// </summary>
        private void OnProduceFinish(Building build, int index, int resId)
        {
            if (buildData.build == build)
            {
                GetComponent<UIComponent>().End();
            }
        }

        private void OnProduceFast(Building build, int resId)
        {
            if (buildData.build == build)
            {
                OnRefreshBox();
            }
        }

        /// <summary>
        /// Updates the existing boxes in place by the same rules as Refresh, without creating new
        /// ones, so boxItemList must hold MaxQueue boxes.
        /// </summary>
        private void OnRefreshBox()
        {
            bool preUnlock = true;

            for (int i = 0, icount = buildData.build.config.MaxQueue; i < icount; i++)
            {
                bool unlock = i < buildData.QueueCount;

                boxItemList[i].Refresh(unlock);
                if (unlock)
                {
                    if (i < buildData.ProduceQueue.Count)
                        boxItemList[i].ResId = buildData.ProduceQueue.ToArray()[i].resID;
                    else
                        boxItemList[i].ResId = 0;
                    if (i == 0)
                    {
                        boxItemList[i].onClick = OnFastClick;
                        boxItemList[i].BgScale = 1.2f;
                    }
                }
                else
                {
                    boxItemList[i].PreUnlock = preUnlock;
                    if (preUnlock)
                    {
                        int price = buildData.build.config.GetDiamondByQueue(i);
                        boxItemList[i].Diamond = price;
                        boxItemList[i].onClick = () => OnTipsUnlock(price);
                        preUnlock = false;
                    }
                }
            }
        }

        /// <summary>
        /// Acts only when something is queued, and completes the job in slot 0.
        /// </summary>
        private void OnFastClick()
        {
            if (buildData.ProduceQueue.Count > 0)
            {
                ((ProductionBuilding)buildData.build.bd).OnComplete(buildData.build, 0);
            }
        }

        /// <summary>
        /// Detaches from the building data now shown.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            buildData.onTick -= OnTick;
            buildData.onUnlockQueue -= OnUnlock;
            buildData.onProduceAdd -= OnProduceAdd;
            buildData.onProduceFinish -= OnProduceFinish;
            buildData.onProduceFast -= OnProduceFast;
        }
    }
}
