/*
 * Shows the selected order's details. A filled order gets its cost items with trade and delete
 * buttons; an empty order gets a diamond refresh button with a live price. Init chooses between
 * these modes and restarts the countdown, and the button handlers forward to
 * ConstrCentreController.Instance. Gray covers the buttons with a sending state while the building
 * data is flying.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;
using Basic;

namespace Base
{
    public class ConstrCentreOrderInfoController : LMonoBehaviour
    {
        private GameObject infoObj;
        private UIButton deleteBtn;
        private UIGridEx costGrid;
        private UIButton tradingBtn;
        private GameObject refreshObj;
        private UIButton refreshBtn;
        private UILabel refreshDiamondLabel;
        private GameObject sendingObj;

        public ConstrCentreOrderInfo OrderInfo;
        /// <summary>
        /// Handle of the running _StartCD, so Init can stop it before starting another; only one
        /// countdown runs at a time.
        /// </summary>
        private Coroutine cdCoroutine;
        /// <summary>
        /// Holds the last price _StartCD computed from the remaining time.
        /// </summary>
        private CostInfo refreshCost;

        public ConstrCentreOrderInfoController(LSharpBehavior behavior)
            : base(behavior)
        {
            infoObj = mBehavior.GetCtrl("OrderInfo");
            deleteBtn = mBehavior.GetBtn("Order_DeleteBtn");
            costGrid = mBehavior.GetChildComponent<UIGridEx>("CostGrid");
            costGrid.onInitializeItem = OnInitializeCostItem;
            tradingBtn = mBehavior.GetBtn("TradingBtn");
            refreshObj = mBehavior.GetCtrl("RefreshInfo");
            refreshBtn = mBehavior.GetBtn("RefreshBtn");
            refreshDiamondLabel = mBehavior.GetLabel("RefreshCostLabel");
            UIHelper.SetYellowBtnLabel(refreshDiamondLabel);
            sendingObj = mBehavior.GetCtrl("SendingBtn");
            sendingObj.SetActive(false);

            EventDelegate.Add(deleteBtn.onClick, OnDeleteClick);
            EventDelegate.Add(tradingBtn.onClick, OnTradingClick);
            EventDelegate.Add(refreshBtn.onClick, OnRefreshClick);

            UILabel sendingBtnLabel = mBehavior.GetLabel("SendingBtnLabel");
            sendingBtnLabel.text = LanguageTool.GetText(LanguageConstrCentreKeys.constr_centre_order_sending);
            UIHelper.SetGrayBtnLabel(sendingBtnLabel);

            UILabel tradingLabel = mBehavior.GetLabel("TradingLabel");
            tradingLabel.text = LanguageTool.GetText(LanguageConstrCentreKeys.constr_centre_order_trading);
            UIHelper.SetGreenBtnLabel(tradingLabel);
        }

        private void OnDeleteClick()
        {
            // The deletion goes through only when the confirm button is pressed.
            ConfirmDlg.CreateConfirm((GameObject confirmBtn) =>
            {
                ConstrCentreController.Instance.DeleteTask(OrderInfo);
            }, null, LanguageTool.GetText("centre_delete_confirm"));
        }

        private void OnTradingClick()
        {
            // Trading is also passed to CostCheck as a callback; the direct call happens only when
            // CostCheck returns true.
            if (RewardManager.Instance.CostCheck(OrderInfo.Cost, true, Trading))
            {
                Trading();
            }
        }

        private void Trading()
        {
            ConstrCentreController.Instance.TradingOrder(OrderInfo);
        }

        private void OnRefreshClick()
        {
            // Follows the same pattern as trading: the lambda is handed to CostCheck, and the
            // refresh runs at once when the check returns true.
            if (RewardManager.Instance.CostCheck(refreshCost, true,
                () =>
                {
                    ConstrCentreController.Instance.DiamondRefreshTask(OrderInfo, refreshCost);
                }))
            {
                ConstrCentreController.Instance.DiamondRefreshTask(OrderInfo, refreshCost);
            }
        }

        public void Init(ConstrCentreOrderInfo info)
        {
            if (cdCoroutine != null)
            {
                StopCoroutine(cdCoroutine);
            }

            OrderInfo = info;
            if (info.IsEmpty)
            {
                infoObj.SetActive(false);
                refreshObj.SetActive(true);
                cdCoroutine = StartCoroutine(_StartCD());
            }
            else
            {
                infoObj.SetActive(true);
                refreshObj.SetActive(false);
                // One cost cell for each item in the order's cost.
                costGrid.Resize(info.Cost.GetItems().Count);
            }
        }

        private void OnInitializeCostItem(GameObject obj, int index)
        {
            LSharpHelper.GetLSharp<KnapsackItemController>(obj).RefreshCost2(OrderInfo.Cost.GetItems()[index], true);
            LSharpHelper.GetLSharp<KnapsackItemController>(obj).SetDetailType(ItemDetailController.ItemDetailType.Warehouse);
            // Kills any running tween on the cell and resets its scale first, so repeated
            // initialisation does not start a shake from an already enlarged scale.
            HOTween.Kill(obj);
            obj.transform.localScale = Vector3.one;
            HOTween.Shake(obj.transform, 1.2f, new TweenParms().Prop("localScale", Vector3.one * 1.2f), 0.1f, 0.12f);
        }

        private IEnumerator _StartCD()
        {
            // Records which order this countdown started for.
            int id = OrderInfo.ID;
            while (OrderInfo.IsEmpty)
            {
                yield return new WaitForSeconds(0.1f);
                // The price is recomputed on every tick from the remaining seconds, so the label
                // follows the countdown; a missing diamond item shows "0".
                if (OrderInfo.RemainingTime > 0)
                {
                    refreshCost = TimeCostManager.Instance.GetCostByTime(TimeCostType.CentreOrder, (int)OrderInfo.RemainingTime);
                    KnapsackItem diamond = refreshCost.GetItem((int)BaseKnapsackType.Diamond);
                    refreshDiamondLabel.text = diamond == null ? "0" : diamond.GetNum().ToString();
                }
            }

            // If Init switched OrderInfo to a different order in the meantime, this countdown does
            // not re-initialise it.
            if (id == OrderInfo.ID)
            {
                // The order is filled now, so Init switches to the cost view.
                Init(OrderInfo);
            }
        }

        public void Gray()
        {
            StartCoroutine(_Gray());
        }

        private IEnumerator _Gray()
        {
            sendingObj.SetActive(true);
            tradingBtn.gameObject.SetActive(false);
            refreshBtn.gameObject.SetActive(false);
            while (true)
            {
                yield return new WaitForSeconds(0.1f);
                // Polls every 0.1 seconds; the trade and refresh buttons come back once IsFlying
                // turns false.
                if (!ConstrCentreController.Instance.BuildData.IsFlying)
                {
                    break;
                }
            }

            sendingObj.SetActive(false);
            tradingBtn.gameObject.SetActive(true);
            refreshBtn.gameObject.SetActive(true);
        }
    }
}
