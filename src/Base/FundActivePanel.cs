/*
 * Activity panel for a fund: the player buys the fund through the shop and then claims diamond
 * rewards at player levels. Prepare asks the shop for its goods and holds the panel back through
 * delay until the first good arrives, then reopens it. Open rebuilds one FundItem row per fund
 * level of the panel, sums their diamonds for the header text and sorts rows by name, which is the
 * level. Buying and claiming both go through FundManager using PanelType.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using static SystemDelegate;

namespace Base
{
    public class FundActivePanel : ActivePanel
    {
        private UIScrollView sv;

        private UIGrid grid;
        private GameObject fundItem;
        private GameObject knapObj;

        private ShopConfig shopConfig;
        private UIButton buyBtn;

        public FundActivePanel(LSharpBehavior behavior)
            : base(behavior)
        {

        }

        public override string Icon
        {
            get
            {
                return "emoji_04";
            }
        }

        /// <summary>
        /// Keeps the base panel from showing until GetData has stored a shop good.
        /// </summary>
        protected override bool delay
        {
            get { return shopConfig == null; }
        }

        protected override void Init()
        {
            base.Init();

            sv = this.mBehavior.GetScrollView("Info_Panel_2_SV");
            grid = this.mBehavior.GetGrid("Info_Panel_2_Grid");
            knapObj = mBehavior.GetCtrl("Info_KnapItem");
            fundItem = mBehavior.GetCtrl("FundItem");
            fundItem.SetActive(false);

            buyBtn = this.mBehavior.GetBtn("Info_Panel_2_BuyBtn");

            this.mBehavior.GetLabel("Info_Panel_2_Title1").text = LanguageTool.GetText(LanguageActiveKeys.active_fund_buy_info);

            this.mBehavior.GetLabel("Info_Panel_2_BuyLabel").text = LanguageTool.GetText(LanguageActiveKeys.active_buy);


            EventDelegate.Add(buyBtn.onClick, OnBuyClick);
            // The buy button is hidden once the fund for this panel is recorded as bought.
            buyBtn.gameObject.SetActive(!FundManager.Instance.Contains(PanelType));

        }

        public override bool Open(int panelId)
        {
            var isSucess = base.Open(panelId);

            // Old rows are removed even when the base Open fails, so a failed open leaves an empty
            // grid.
            NGUITools.DestroyChildren(grid.transform);

            if (isSucess)
            {
               

                GameObject obj = null;
                FundItem item = null;
                int totalJade = 0;
                foreach (FundConfig config in FundManager.Instance.GetFundConfig(panelId))
                {
                    obj = NGUITools.AddChild(grid.gameObject, fundItem);
                    obj.name = config.Level.ToString();
                    obj.SetActive(true);
                    item = obj.GetLSharp<FundItem>();
                    item.Refresh(config, knapObj);
                    item.onGet = OnGet;
                    // Example: levels paying 100 and 200 diamonds give totalJade 300 for the
                    // header.
                    totalJade += config.Item.GetNum();
                }


                grid.sorting = UIGrid.Sorting.Custom;
                grid.onCustomSort = UIHelper.CompareToName;

                this.mBehavior.GetLabel("Info_Panel_2_Title2").text = LanguageTool.GetText(LanguageActiveKeys.active_fund_back_info, totalJade);




                grid.Reposition();


                sv.ResetPosition();
            }


            return isSucess;
        }

        protected override void Prepare()
        {
            base.Prepare();
            ShopManager.Instance.GetGoodInfo(4, GetData);
        }


        private void GetData(List<ShopConfig> goodList)
        {
            // An empty or null goods list leaves shopConfig null, so delay stays true and the
            // panel is not reopened.
            shopConfig = goodList != null && goodList.Count > 0 ? goodList[0] : null;
            if (!delay) {
                this.Open(activeId);
            }
            
        }

        #region 基金信息
        private void OnBuyClick()
        {
            ShopManager.Instance.BuyGoodCommand(shopConfig.ID, BuySucess);
        }

        private void BuySucess(ShopConfig shopConfig, RewardInfo rewardInfo)
        {
            // Records the purchase locally. FundItem rows listening to changeBuyEvent then refresh
            // their buttons.
            FundManager.Instance.BuySucess(PanelType);
            buyBtn.gameObject.SetActive(!FundManager.Instance.Contains(PanelType));
        }
        #endregion
        #region 领取奖励
        private void OnGet(int configLv)
        {
            FundManager.Instance.GetRewardCommand(PanelType, configLv);

        }
        #endregion
    }
}
