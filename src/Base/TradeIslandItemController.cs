/*
 * Base UI for one trade island slot, switching among a locked panel, a cooldown panel and a normal
 * panel. A subclass sets info and then calls Refresh with the current favor level. If favor is
 * below the slot's unlock favor, the locked panel is shown with its condition text. If cooldown
 * remains, a countdown coroutine runs; otherwise the normal view is shown. The countdown runs on
 * the panel controller, updating the time label and clear cost until RemainingTime reaches 0, then
 * switches to the normal view. Subclasses fill in RefreshClearCost, OnClearCdBtnClick and
 * RefreshNormal.
 */
using System.Collections;
using UnityEngine;
using Basic;

namespace Base
{
    public class TradeIslandItemController : LMonoBehaviour
    {
        protected UILabel nameLabel;
        protected GameObject closeObj;
        protected UILabel conditionLabel;
        protected GameObject cdObj;
        protected UILabel cdLabel;
        protected UIButton clearCdBtn;
        protected KnapsackItemController clearCost;
        protected GameObject normalObj;

        /// <summary>
        /// This must be set before Refresh or StartCD is called, since both read it directly.
        /// </summary>
        protected TradeIslandProInfo info;
        protected Coroutine _CdCoroutine;
        public TradeIslandItemController(LSharpBehavior behavior)
            : base(behavior)
        {
            nameLabel = mBehavior.GetLabel("NameLabel");

            closeObj = mBehavior.GetCtrl("ClosePanel");
            conditionLabel = mBehavior.GetLabel("Condition");

            cdObj = mBehavior.GetCtrl("CdPanel");
            cdLabel = mBehavior.GetLabel("CD_Label");
            UIHelper.FullStatus(cdLabel, ColorType.RedOutline);
            clearCdBtn = mBehavior.GetBtn("ClearBtn");
            clearCost = LSharpHelper.GetLSharp<KnapsackItemController>(mBehavior.GetCtrl("ClearCost"));
            clearCost.normalColor = ColorType.YellowOutLine;
            EventDelegate.Add(clearCdBtn.onClick, OnClearCdBtnClick);

            normalObj = mBehavior.GetCtrl("NormalPanel");

            UILabel unLockLabel = mBehavior.GetLabel("UnlockBtn_Label");
            unLockLabel.text = LanguageTool.GetText(LanguageTradeIslandKeys.trade_island_lock);
            UIHelper.SetGrayBtnLabel(unLockLabel);
        }

        protected void Refresh(int favor)
        {
            // favor is the favor level passed in by the panel. It is compared against the slot's
            // configured unlock favor.
            if (favor < info.UnlockFavor())
            {
                closeObj.SetActive(true);
                cdObj.SetActive(false);
                normalObj.SetActive(false);
                conditionLabel.text = string.Format(LanguageTool.GetText(LanguageTradeIslandKeys.trade_island_condition),
                    GlobalFormat.FavorName(info.UnlockFavor()),
                    ColorUtil.ColorToString(ColorType.Brown),
                    ColorUtil.ColorToString(ColorType.Blue));
                return;
            }
            else if (info.RemainingTime() > 0)
            {
                StartCD();
                return;
            }

            RefreshNormal();
        }

        protected void StartCD()
        {
            // The earlier countdown is stopped first, so two coroutines never both write the
            // labels or both call RefreshNormal.
            if (_CdCoroutine != null)
            {
                TradeIslandPanelController.Instance.StopCoroutine(_CdCoroutine);
            }

            // The coroutine is hosted on TradeIslandPanelController.Instance, so the panel must be
            // open, and the countdown's lifetime is tied to the panel's behaviour.
            _CdCoroutine = TradeIslandPanelController.Instance.StartCoroutine(_RefreshCd());
        }

        protected IEnumerator _RefreshCd()
        {
            closeObj.SetActive(false);
            cdObj.SetActive(true);
            normalObj.SetActive(false);
            long remaining = info.RemainingTime();
            while (remaining > 0)
            {
                cdLabel.text = Timer.GetFormatTime(remaining, false);
                // The remaining time is cast to int for the time-based cost lookup in subclasses.
                RefreshClearCost((int)remaining);
                yield return new WaitForSeconds(0.1f);
                // RemainingTime is read again on each pass, so a ClearCD or a new timestamp ends
                // the loop on the next check.
                remaining = info.RemainingTime();
            }
            // Calls the subclass override, so the order slot's empty-cost handling also runs when
            // a countdown ends.
            RefreshNormal();
        }

        protected virtual void RefreshClearCost(int remaining)
        {
        }

        protected virtual void OnClearCdBtnClick()
        {
            
        }

        protected virtual void RefreshNormal()
        {
            closeObj.SetActive(false);
            cdObj.SetActive(false);
            normalObj.SetActive(true);
        }
    }
}
