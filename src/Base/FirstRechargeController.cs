/*
 * Paged panel of first-recharge tiers. Each entry in FirstRechargeList has a child page named by
 * its index ("0", "1", ...), which the constructor initialises with that index. The left and right
 * buttons hide the current page and show the one next to it. After every change, SetPagePerform
 * hides the arrow at either end and resizes the dot grid, whose item callback highlights the dot
 * at pageIndex. Each page's item controller fills its texts and reward grid from its tier config.
 * It then sets up its button according to whether the reward was already taken, the recharge total
 * is reached, or money is still missing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Basic;

namespace Base
{
    public class FirstRechargeController : LMonoBehaviour
    {
        const string GUI_PATH = "FirstRechargePanel";

        private GameObject lBtn;
        private GameObject rBtn;
        private UIGridEx pageHitGrid;

        private int pageIndex = 0;
        /// <summary>
        /// Replaced in the constructor by the number of entries in FirstRechargeList.
        /// </summary>
        private int pageCount = 3;
        private List<GameObject> recharges = new List<GameObject>();

        public FirstRechargeController(LSharpBehavior behavior) : base(behavior)
        {
            lBtn = behavior.GetCtrl("L_Btn");
            rBtn = behavior.GetCtrl("R_Btn");

            EventDelegate.Add(behavior.GetBtn("L_Btn").onClick, OnLeftClick);
            EventDelegate.Add(behavior.GetBtn("R_Btn").onClick, OnRightClick);
            pageHitGrid = behavior.GetChildComponent<UIGridEx>("PageHitGrid");
            pageHitGrid.onInitializeItem = OnInitializePageHit;

            pageCount = RechargeRewardManager.Instance.FirstRechargeList.Count;
            for (int i = 0; i < pageCount; i++)
            {
                GameObject obj = behavior.GetCtrl(i.ToString());
                obj.GetLSharp<FirstRechargeItemConrtoller>().Init(i);
                recharges.Add(obj);
            }
            SetPagePerform();
        }

        public static void Create()
        {
            AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
        }

        void OnInitializePageHit(GameObject obj, int index)
        {
            UISprite spr = obj.GetComponent<UISprite>();
            spr.spriteName = (index == pageIndex) ? "page_selected" : "page_normal";
            spr.MakePixelPerfect();
        }

        void OnLeftClick()
        {
            // Stops at the first page. The arrow is also hidden there by SetPagePerform.
            if (pageIndex <= 0)
            {
                return;
            }

            recharges[pageIndex].SetActive(false);
            pageIndex--;
            recharges[pageIndex].SetActive(true);
            SetPagePerform();
        }

        void OnRightClick()
        {
            // Stops at the last page, index pageCount - 1.
            if (pageIndex + 1 >= pageCount)
            {
                return;
            }

            recharges[pageIndex].SetActive(false);
            pageIndex++;
            recharges[pageIndex].SetActive(true);
            SetPagePerform();
        }

        void SetPagePerform()
        {
            // Run after every page change so the arrows and dots follow pageIndex.
            lBtn.SetActive(pageIndex != 0);
            rBtn.SetActive(pageIndex + 1 < pageCount);
            pageHitGrid.Resize(pageCount, false, false);
        }
    }

    public class FirstRechargeItemConrtoller : LMonoBehaviour
    {
        private RechargeRewardConfig config;
        private UIGridEx rewardGrid;
        private UIButton btn;
        private UILabel btnLabel;

        public FirstRechargeItemConrtoller(LSharpBehavior behavior) : base(behavior)
        {
            rewardGrid = behavior.GetChildComponent<UIGridEx>("RewardGrid");
            rewardGrid.onInitializeItem = OnInitializeRewardItem;
            btn = behavior.GetBtn("GoBtn");
            btnLabel = behavior.GetLabel("Btn_Label");
            UIHelper.SetYellowBtnLabel(btnLabel);
        }

        void OnInitializeRewardItem(GameObject obj, int index)
        {
            // Build rewards fill the first cells and resource rewards the rest. With 2 build
            // items, index 3 shows GetItems()[1].
            int temp = config.Reward.GetBuildItems().Count;
            if (index < temp)
            {
                obj.GetLSharp<RewardItemController>().Refresh(config.Reward.GetBuildItems()[index], RewardType.Build);
            }
            else
            {
                obj.GetLSharp<RewardItemController>().Refresh(config.Reward.GetItems()[index - temp], RewardType.Res);
            }
        }

        public void Init(int index)
        {
            config = RechargeRewardManager.Instance.GetConfig(RechargeRewardManager.Instance.FirstRechargeList[index]);

            // Text keys carry the page index, so page 0 reads first_recharge_title_0 and page 1
            // reads first_recharge_title_1.
            mBehavior.GetLabel("Title").text = string.Format(LanguageTool.GetText(string.Format("first_recharge_title_{0}", index)), config.RechargeMoney);
            mBehavior.GetLabel("Desc_1").text = string.Format(LanguageTool.GetText("first_recharge_desc_1"), LanguageTool.GetText(string.Format("first_recharge_{0}_desc_1_num", index)));
            mBehavior.GetLabel("Desc_2").text = LanguageTool.GetText(string.Format("first_recharge_{0}_desc_2", index));
            
            rewardGrid.Resize(config.Reward.GetItems().Count + config.Reward.GetBuildItems().Count, false, false);

            // A claimed tier gets no click handler, so its button does nothing.
            if (RechargeRewardManager.Instance.IsGot(config.ID))
            {
                btnLabel.text = LanguageTool.GetText("first_recharge_is_got");
            }
            else
            {
                float total = RechargeRewardManager.Instance.RechargeTotalMoney;
                if (total >= config.RechargeMoney)
                {
                    btnLabel.text = LanguageTool.GetText("first_recharge_go_get");
                    EventDelegate.Add(btn.onClick, () =>
                    {
                        ShopPanelController.Create(ShopType.RechargeReward);
                    });
                }
                else
                {
                    // Shows the money still missing. With a tier of 30 and a total of 12.5, it
                    // shows 17.5, and the button opens the diamond shop.
                    btnLabel.text = string.Format(LanguageTool.GetText("first_recharge_remaining"), (config.RechargeMoney - total));
                    EventDelegate.Add(btn.onClick, () =>
                    {
                        ShopPanelController.Create(ShopType.BuyDiamond);
                    });
                }
            }
        }
    }
}
