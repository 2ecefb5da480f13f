/*
 * One row of the fund panel for a single reward level. Refresh shows the level text, the diamond
 * reward icon and one of three states: claimable button, gray button or finished mark. The row
 * listens to FundManager's buy and claim events for as long as it exists and redraws itself when
 * they concern its activity and level. It plays the reward animation when its own level is
 * claimed. The click only forwards the level through onGet.
 */
using System;
using UnityEngine;
using Basic;

using static SystemDelegate;

namespace Base
{
    public class FundItem : LMonoBehaviour
    {
        private UILabel infoLabel;
        private UIButton getBtn;
        private UILabel getLabel;
        private UIButton getGrayBtn;
        private UILabel getGrayLabel;
        private UIGrid resGrid;
        private UISprite finishSpr;
        /// <summary>
        /// Set by the owning panel. Receives this row's level on click.
        /// </summary>
        public IntDelegate onGet;

        private FundConfig fundConfig;
        public FundItem(LSharpBehavior behavior)
            : base(behavior)
        {

            infoLabel = behavior.GetLabel("FundLabel");
            UIHelper.SetBrownLabel(infoLabel);
            getBtn = behavior.GetBtn("FundGetBtn");
            getGrayBtn = behavior.GetBtn("FundGetGrayBtn");
            finishSpr = behavior.GetSprite("FundGetFinish");
            resGrid = behavior.GetGrid("FundGrid");

            getLabel = behavior.GetLabel("FundGetLabel");
            getGrayLabel = behavior.GetLabel("FundGetGrayLabel");
            getLabel.text = getGrayLabel.text = LanguageTool.GetText(LanguageActiveKeys.active_get);


            FundManager.Instance.changeBuyEvent += OnChangeBuy;
            FundManager.Instance.changeGetEvent += OnChangeGet;


            EventDelegate.Add(getBtn.onClick, OnGetClick);

            var getGrayBtnLabel = mBehavior.GetLabel("FundGetGrayLabel");
            getGrayBtnLabel.text = LanguageTool.GetText(LanguageActiveKeys.active_get);
            UIHelper.SetLabelType(getGrayBtnLabel, ColorType.WhiteNormal, ColorType.GrayBtnOutline, UILabel.Effect.Outline8AndShadow);
        }

        public void Refresh(FundConfig config, GameObject knapObj)
        {
            Refresh(config);
            NGUITools.DestroyChildren(resGrid.transform);
            var obj = NGUITools.AddChild(resGrid.gameObject, knapObj);
            obj.SetActive(true);
            obj.GetLSharp<KnapsackItemController>().Refresh(config.Item, true);
        }


        private void Refresh(FundConfig config)
        {
            fundConfig = config;
            // Level 1 uses its own text. Other levels show the level number.
            infoLabel.text = config.Level == 1 ? LanguageTool.GetText(LanguageActiveKeys.active_fund_back)
                : LanguageTool.GetText(LanguageActiveKeys.active_fund_get_level, config.Level);
            var isGet = FundManager.Instance.ContainsGet(config.ActiveID, config.Level);

            // Claimable needs the fund bought and the player at or above the level. For example,
            // level 30 with the player at 28 shows the gray button until the player reaches 30.
            bool levelOk = FundManager.Instance.Contains(config.ActiveID)
                       && PlayerLevelManager.Instance.GetCurrentLevel() >= config.Level;
            getBtn.gameObject.SetActive(levelOk && !isGet);
            getGrayBtn.gameObject.SetActive(!levelOk && !isGet);
            // A claimed row hides both buttons and shows only the finished mark.
            finishSpr.enabled = isGet;
        }

        private void OnChangeBuy(int activeId)
        {
            if (fundConfig.ActiveID == activeId)
            {
                Refresh(fundConfig);
            }
        }

        private void OnChangeGet(int activeId, int configLv)
        {

            if (fundConfig.ActiveID == activeId && fundConfig.Level == configLv)
            {
                Refresh(fundConfig);
                // Only the row of the claimed level animates its reward. Other rows ignore the
                // event.
                TweenPanelController.Instance.Init(RuleInfo<RewardInfo>.Create(fundConfig.Item), transform, null);
                return;
            }
        }

        private void OnGetClick()
        {
            if (fundConfig != null && onGet != null)
            {
                onGet(fundConfig.Level);
            }


        }


        public override void OnDestroy()
        {
            // Unsubscribe so the manager no longer calls into a destroyed row.
            base.OnDestroy();
            FundManager.Instance.changeBuyEvent -= OnChangeBuy;
            FundManager.Instance.changeGetEvent -= OnChangeGet;
        }
    }
}
