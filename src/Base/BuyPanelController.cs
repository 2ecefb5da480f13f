/*
 * A purchase confirmation panel built on the resource-list panel lists the cost items and, on
 * confirm, either runs the caller's callback or opens the lack-of-resource flow first. It has two
 * modes, chosen by the static factory that is used. In fixed-cost mode the given CostInfo fills
 * the grid. In diamond-time mode a coroutine recomputes a single diamond cost from a shrinking
 * remaining time, closing the panel when the time runs out. Both modes share costInfo and
 * onBtnClick, and each panel is configured once, right after creation.
 */
using UnityEngine;
using System.Collections;
using Basic;

namespace Base
{

public class BuyPanelController : ResListPanelController
{
    /// <summary>
    /// Holds the items shown in the grid; OnInitializeResItem reads it by index, so it must be
    /// assigned before resGrid.Resize runs.
    /// </summary>
    private CostInfo costInfo = new CostInfo();

    /// <summary>
    /// Starts at -1 so the first countdown pass always differs and writes the real cost into the
    /// diamond item.
    /// </summary>
    private int _diamondCost = -1;


    public BuyPanelController(LSharpBehavior behavior) : base(behavior)
    {
        content.text = LanguageTool.GetText("buy_dialog_resource_desc");

        btnLabel.text = LanguageTool.GetText("buy_dialog_confirm_label");


        // The cost table is hidden because the cost is shown through the resource grid instead.
        costTable.gameObject.SetActive(false);
    }

    private static BuyPanelController CreateBuyPanel()
    {
        GameObject panelObj = ResListPanelController.Create();

        // The panel's controller is created by the L# behaviour under this class name, which is
        // why the returned controller can be cast back to BuyPanelController.
        LSharpBehavior panelLs = LSharpHelper.AddLSharp<LSharpBehavior>(panelObj, "BuyPanelController", true);

        return (BuyPanelController)panelLs.GetController();
    }

    public static void Create(string titleStr, CostInfo cost, SystemDelegate.VoidDelegate onBuySuccess = null)
    {
        CreateBuyPanel().Set(titleStr, cost, onBuySuccess);
    }

    public static void CreateDiamondTime(string titleStr, TimeCostType costType, int time, SystemDelegate.VoidDelegate onBuySuccess = null)
    {
        CreateBuyPanel().SetDiamondTime(titleStr, costType, time, onBuySuccess);
    }


    /// <summary>
    /// Called by the grid for each slot after Resize; the slot index maps directly to the position
    /// in costInfo's item list.
    /// </summary>
    protected override void OnInitializeResItem(GameObject obj, int index)
    {
        KnapsackItemController itemCtrl = LSharpHelper.GetLSharp<KnapsackItemController>(obj);

        itemCtrl.Refresh(costInfo.GetItems()[index], false);
    }

    private void Set(string titleStr, CostInfo cost, SystemDelegate.VoidDelegate onConfirm = null)
    {
        title.text = titleStr;

        costInfo = cost;

        onBtnClick = onConfirm;

        // Resizing the grid triggers OnInitializeResItem once per cost item.
        resGrid.Resize(costInfo.GetItems().Count);

        EventDelegate.Add(confirmBtn.onClick, OnBuyBtnClick);
    }

    private void SetDiamondTime(string titleStr, TimeCostType costType, int time, SystemDelegate.VoidDelegate onConfirm = null)
    {
        title.text = titleStr;

        onBtnClick = onConfirm;

        // The diamond count of 1 is only a starting value; _StartCD overwrites it with the cost
        // for the remaining time.
        var dm = KnapsackItem.Create(BaseKnapsackType.Diamond, 1);
        costInfo = new CostInfo();
        costInfo.AddItem(dm);

        resGrid.Resize(1);

        mBehavior.StartCoroutine(_StartCD(costType, time));

        EventDelegate.Add(confirmBtn.onClick, OnDiamondTimeClick);
    }


    /// <summary>
    /// With enough resources the callback runs at once. Otherwise the lack-of-resource panel is
    /// shown, and its confirm spends costInfo through ProcessCurrency before calling the callback.
    /// The panel closes in both cases.
    /// </summary>
    private void OnBuyBtnClick()
    {
        if (!RewardManager.Instance.CostCheck(costInfo))
        {
            LackOfResController.Create(costInfo, () =>
            {
                RewardManager.Instance.ProcessCurrency(null, costInfo);

                if (onBtnClick != null)
                {
                    onBtnClick();
                }
            });
        }
        else
        {
            if (onBtnClick != null)
            {
                onBtnClick();
            }
        }

        mBehavior.GetComponentInParent<UIComponent>().End();
    }

    /// <summary>
    /// Polls every 0.1 s and recomputes the diamond price for the remaining time, refreshing the
    /// grid only when the price changes.
    /// </summary>
    private IEnumerator _StartCD(TimeCostType costType, int time)
    {
        long startTime = GameManager.GetInstance().GetCurrentTime();
        int remainingTime = time;

        while (remainingTime > 0)
        {
            int tempDiamondCost = TimeCostManager.Instance.GetDiamondNumByTime(costType, remainingTime);

            if (tempDiamondCost != _diamondCost)
            {
                costInfo.GetItems()[0].SetNum(tempDiamondCost);
                _diamondCost = tempDiamondCost;

                resGrid.Resize(1);
            }

            // The remaining time is the original time minus the elapsed time, in GetCurrentTime's
            // units. For example, time 60, start 1000 and now 1015 gives 45.
            remainingTime = time + (int)(startTime-GameManager.GetInstance().GetCurrentTime());

            yield return new WaitForSeconds(0.1f);
        }

        // Reached once the remaining time is no longer positive; the panel closes on its own.
        mBehavior.GetComponentInParent<UIComponent>().End();
    }

    private void OnDiamondTimeClick()
    {
        mBehavior.GetComponent<UIComponent>().End();

        // The check uses the last price written by the countdown, not a fresh one.
        if (KnapsackManager.Instance.IsDiamondEnough(_diamondCost))
        {
            if (onBtnClick != null)
            {
                onBtnClick();
            }
        }
        else
        {
            LackOfResController.Create(costInfo, () =>
            {
                RewardManager.Instance.ProcessCurrency(null, costInfo);

                if (onBtnClick != null)
                {
                    onBtnClick();
                }
            });
        }
    }
}

}
