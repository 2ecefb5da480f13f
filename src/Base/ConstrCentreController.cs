/*
 * Drives the construction centre order panel: a grid of order rows, the selected order's details
 * in ConstrCentreOrderInfoController, and a destination display with a countdown for empty orders.
 * Create loads the prefab and calls Init. Init fills the grid from BuildData.InfoDic and simulates
 * a click on one row; that click reaches ShowOrderInfo, which updates the detail view and calls
 * RefreshDst. Row and detail controllers call back through the static Instance to trade, refresh
 * and delete orders. The coin and diamond labels follow KnapsackManager's change event until
 * OnDestroy unsubscribes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

namespace Base
{
    public class ConstrCentreController : LMonoBehaviour
    {
        private const string GUI_PATH = "ConstrCentrePanel";
        /// <summary>
        /// Set in the constructor and cleared in OnDestroy; child controllers reach this panel
        /// through it.
        /// </summary>
        public static ConstrCentreController Instance;

        private UILabel dstName;
        private UILabel dstDetail;
        private UISprite dstSpr;
        private GameObject dstCdObj;
        private UILabel dstCdLabel;
        private UILabel coinLabel;
        private UILabel diamondLabel;
        private UIGridEx orderGrid;
        private ConstrCentreOrderInfoController orderInfoCtrl;

        public ConstrCentreBuildingData BuildData;
        /// <summary>
        /// One-based order key for the first selection. OnInitializeOrderItem records the first
        /// completed order here while the value is still 0.
        /// </summary>
        private int initOrderId;
        /// <summary>
        /// Maps each order ID to its grid row, so refresh callbacks can find the row to redraw.
        /// </summary>
        private Dictionary<int, ConstrCentreOrderItemController> idToCtrl = new Dictionary<int, ConstrCentreOrderItemController>();

        public ConstrCentreController(LSharpBehavior behavior)
            : base(behavior)
        {
            Instance = this;
            dstSpr = mBehavior.GetSprite("Dst");
            dstCdObj = mBehavior.GetCtrl("Dst_CD");
            coinLabel = mBehavior.GetLabel("Coin_Num");
            diamondLabel = mBehavior.GetLabel("Diamond_Num");
            orderGrid = mBehavior.GetChildComponent<UIGridEx>("OrderGrid");
            orderGrid.onInitializeItem = OnInitializeOrderItem;
            orderInfoCtrl = LSharpHelper.GetLSharp<ConstrCentreOrderInfoController>(mBehavior.GetCtrl("Order"));

            // Removed again in OnDestroy, so the manager stops calling RefreshNum once the panel
            // is gone.
            KnapsackManager.Instance.changeNumEvent += RefreshNum;
            coinLabel.text = KnapsackManager.Instance.GetCoin().ToString();
            diamondLabel.text = KnapsackManager.Instance.GetDiamond().ToString();

            mBehavior.GetLabel("Dst_CD_Desc").text = LanguageTool.GetText("centre_dst_cd_desc");
            dstName = mBehavior.GetLabel("DstName");
            UIHelper.SetBlueOutlineLabel(dstName);
            dstDetail = mBehavior.GetLabel("DstDetail");
            UIHelper.SetBlueOutlineLabel(dstDetail);
            dstCdLabel = mBehavior.GetLabel("Dst_CD_Label");
            UIHelper.SetLabelType(dstCdLabel, ColorType.Red, ColorType.RedOutlineDark, UILabel.Effect.Outline8AndShadow);
        }

        public static void Create(ConstrCentreBuildingData data)
        {
            GameObject guiObj = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
            ConstrCentreController lsharp = LSharpHelper.GetLSharp<ConstrCentreController>(guiObj);
            lsharp.Init(data);
        }

        public void Init(ConstrCentreBuildingData data)
        {
            int num = PlayerLevelManager.Instance.currentConfig.OrderNum;
            // When the player's level allows zero orders, this branch hides the grid, the
            // destination and the detail view and leaves BuildData unset, so OnDestroy skips
            // RestartTick.
            if (num == 0)
            {
                orderGrid.Resize(0);
                DstActive(false);
                orderInfoCtrl.gameObject.SetActive(false);
                dstCdObj.SetActive(false);
                return;
            }

            BuildData = data;
            orderGrid.Resize(BuildData.InfoDic.Count);

            // Falls back to order 1 when no completed order was recorded.
            if (initOrderId == 0)
            {
                initOrderId = 1;
            }
            // Runs the row's click handlers, which shake the row, select its toggle and call
            // ShowOrderInfo, so an order is shown without user input.
            EventDelegate.Execute(idToCtrl[initOrderId].GetComponent<UIButton>().onClick);

            // While the building data is flying, the detail view replaces its buttons with the
            // sending state until the flag clears.
            if (data.IsFlying)
            {
                orderInfoCtrl.Gray();
            }
        }



        public override void OnDestroy()
        {
            base.OnDestroy();
            Instance = null;

            KnapsackManager.Instance.changeNumEvent -= RefreshNum;
            // Restarts the building's tick on close unless the building data is flying.
            if (BuildData != null && !BuildData.IsFlying)
            {
                BuildData.RestartTick();
            }
        }

        private void RefreshNum(int type)
        {
            // type arrives as an int and is compared with BaseKnapsackType values; any other type
            // changes neither label.
            if (type == (int)BaseKnapsackType.Coin)
            {
                coinLabel.text = KnapsackManager.Instance.GetCoin().ToString();
            }
            else if (type == (int)BaseKnapsackType.Diamond)
            {
                diamondLabel.text = KnapsackManager.Instance.GetDiamond().ToString();
            }
        }

        private void OnInitializeOrderItem(GameObject obj, int index)
        {
            ConstrCentreOrderItemController ctrl = LSharpHelper.GetLSharp<ConstrCentreOrderItemController>(obj);
            // InfoDic is keyed from 1, so grid index 0 reads key 1.
            ConstrCentreOrderInfo info = BuildData.InfoDic[index + 1];
            ctrl.Init(info);
            ctrl.ShakeAnim();

            // The guard keeps the first row registered for an ID if the grid initialises that ID
            // again.
            if (!idToCtrl.ContainsKey(info.ID))
            {
                idToCtrl.Add(info.ID, ctrl);
            }

            if (ctrl.Complete && initOrderId == 0)
            {
                initOrderId = index + 1;
            }
        }

        public void ShowOrderInfo(ConstrCentreOrderInfo info)
        {
            orderInfoCtrl.Init(info);
            RefreshDst();
        }

        private void DstActive(bool active)
        {
            dstSpr.gameObject.SetActive(active);
            dstCdObj.SetActive(!active);
            if (!active)
            {
                dstName.text = string.Empty;
                dstDetail.text = string.Empty;
            }
        }

        private void RefreshDst()
        {
            StopCoroutine(_DstCD());

            // An empty order has no destination, so the destination art is hidden and the
            // countdown runs until the order fills.
            if (orderInfoCtrl.OrderInfo.IsEmpty)
            {
                DstActive(false);
                StartCoroutine(_DstCD());
            }
            else
            {
                DstActive(true);
                dstName.text = LanguageTool.GetText(string.Format("dst_{0}", orderInfoCtrl.OrderInfo.DstId));
                dstDetail.text = LanguageTool.GetText(string.Format("dst_detail_{0}", orderInfoCtrl.OrderInfo.DstId));
                dstSpr.spriteName = string.Format("dst_{0}", orderInfoCtrl.OrderInfo.DstId);
                // Sprites taller than they are wide are turned 90 degrees so they lie landscape.
                dstSpr.transform.localEulerAngles = dstSpr.width > dstSpr.height ? Vector3.zero : new Vector3(0, 0, 90);
            }
        }

        private IEnumerator _DstCD()
        {
            // Updates every 0.1 seconds. Once the order is no longer empty, RefreshDst runs again
            // and shows its destination.
            while (orderInfoCtrl.OrderInfo.IsEmpty)
            {
                dstCdLabel.text = Timer.GetFormatTime(orderInfoCtrl.OrderInfo.RemainingTime);
                yield return new WaitForSeconds(0.1f);
            }
            RefreshDst();
        }

        public void TradingOrder(ConstrCentreOrderInfo info)
        {
            // Trades with no callback, then calls End on the panel's UIComponent.
            BuildData.TradingOrder(info, null);
            mBehavior.GetComponent<UIComponent>().End();
        }

        public void DiamondRefreshTask(ConstrCentreOrderInfo info, CostInfo cost)
        {
            BuildData.DiamondRefreshTask(info, cost,
                () =>
                {
                    // After the building data refreshes the order, Refresh redraws the row and
                    // pushes it to the detail view.
                    idToCtrl[info.ID].Refresh();
                });
        }

        public void DeleteTask(ConstrCentreOrderInfo info)
        {
            BuildData.DeleteTask(info, 
                () =>
                {
                    // Uses the same redraw path as DiamondRefreshTask, run after the deletion.
                    idToCtrl[info.ID].Refresh();
                });
        }
    }
}
