/*
 * Shows a panel listing the items the player lacks for a cost and offers to cover the shortfall.
 * Create first checks every resource in the cost against its open level and, if one is above the
 * player's level, shows an info dialog and stops. Otherwise it reuses the live Instance or builds
 * a new panel, and Set fills it. Set computes the shortfall, picks the title, text and button
 * layout by which item types are short, and prices the shortfall. OnConfirmClick either opens the
 * shop or sends a purchase command, and the reply closes the panel and runs the caller's callback.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Collections.Generic;
using System;
using Basic;

namespace Base
{
    public class LackOfResController : ResListPanelController
    {
        /// <summary>
        /// Holds only the missing amounts computed by InitLackList, not the full cost, and is
        /// replaced on every Set.
        /// </summary>
        private CostInfo resInfo = new CostInfo();

        public LackOfResController(LSharpBehavior behavior)
            : base(behavior)
        {
            // Instance points at the open panel so Create can reuse it; OnDestroy clears it.
            Instance = this;

            btnLabel.text = LanguageTool.GetText("buy_diamond");
            costLabel.text = LanguageTool.GetText("lack_of_res_btn_cost_desc");

            EventDelegate.Add(confirmBtn.onClick, OnConfirmClick);
        }

        public static LackOfResController Instance { get; private set; }

        public static void Create(CostInfo cost, SystemDelegate.VoidDelegate onBuySuccess)
        {
            #region 等级判断
            int level = PlayerLevelManager.Instance.currentLevel;
            for (int i = 0; i < cost.GetItems().Count; i++)
            {
                int itemType = cost.GetItems()[i].GetItemType();
                // Item types in ResourcesManager.specialItem skip the level check and need no
                // resources config.
                if (ResourcesManager.specialItem.Contains(itemType)) continue;
                ResourcesConfig resourcesConfig = ResourcesManager.Instance.GetResourcesConfigById(itemType);
                // The first locked resource found aborts the whole call, so no panel is opened or
                // updated.
                if (resourcesConfig.OpenLevel > level)
                {
                    ConfirmDlg.CreateInfo(string.Format(LanguageTool.GetText("resource_unlock"), resourcesConfig.Name));
                    return;
                }
            }
            #endregion

            // An open panel is refilled in place, and its callback is replaced, instead of a
            // second panel being opened.
            if (Instance != null)
            {
                Instance.Set(cost, onBuySuccess);
            }
            else
            {
                GameObject obj = ResListPanelController.Create();
                LSharpBehavior behavior = LSharpHelper.AddLSharp<LSharpBehavior>(obj, "LackOfResController", true);
                (behavior.GetController() as LackOfResController).Set(cost, onBuySuccess);
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            Instance = null;
        }

        #region 重写父类的方法
        protected override void OnInitializeResItem(GameObject obj, int index)
        {
            // Each grid row index maps to the same index in resInfo's shortfall list.
            LSharpHelper.GetLSharp<KnapsackItemController>(obj).Refresh(resInfo.GetItems()[index], true);
        }
        #endregion

        private void Set(CostInfo cost, SystemDelegate.VoidDelegate onClick)
        {
            this.onBtnClick = onClick;

            InitLackList(cost);
            // The grid is sized to the shortfall count, with one row for each missing item type.
            resGrid.Resize(resInfo.GetItems().Count, true, false);

            // A shortfall in item 102 takes priority: it shows the button label and hides the cost
            // table. Otherwise a shortfall in 101 picks its own texts, any other case uses generic
            // texts, and the table shows the price of the shortfall.
            if (resInfo.GetItem(102) != null)
            {
                title.text = LanguageTool.GetText("no_enough_money");
                content.text = LanguageTool.GetText("lack_diamond_content");
                btnLabel.gameObject.SetActive(true);
                costTable.gameObject.SetActive(false);
            }
            else
            {
                if (resInfo.GetItem(101) != null)
                {
                    title.text = LanguageTool.GetText("no_enough_coin");
                    content.text = LanguageTool.GetText("lack_coin_content");
                }
                else
                {
                    title.text = LanguageTool.GetText("lack_res_title");
                    content.text = LanguageTool.GetText("lack_res_content");
                }
                btnLabel.gameObject.SetActive(false);

                int price = CountResourcesPrice();
                costNum.text = price.ToString();
                // The price turns red when the player cannot afford it, the same case in which
                // OnConfirmClick sends them to the shop.
                if (!KnapsackManager.Instance.IsDiamondEnough(price))
                {
                    UIHelper.FullStatus(costNum, ColorType.RedOutline);
                }
                else
                {
                    UIHelper.NormalStatus(costNum, ColorType.GreenBtnOutline);
                }
                costTable.gameObject.SetActive(true);
                costTable.Reposition();
            }
        }

        private void InitLackList(CostInfo cost)
        {
            resInfo = new CostInfo();
            foreach (KnapsackItem item in cost.GetItems())
            {
                // Only shortfalls are kept. Needing 500 while holding 320 adds 180, and a held
                // count at or above the need adds nothing.
                int needNow = item.GetNum();
                int hasNum = KnapsackManager.Instance.GetItemNum(item.GetItemType());
                if (hasNum < needNow)
                {
                    resInfo.AddItem(KnapsackItem.Create(item.GetItemType(), needNow - hasNum));
                }
            }
        }

        private int CountResourcesPrice()
        {
            int text = 0;
            foreach (KnapsackItem item in resInfo.GetItems())
            {
                if (item.GetItemType() == 101)
                {
                    // Type 101 is priced through the CoinPrice config value and rounded up, so 250
                    // at 0.03 gives 7.5, charged as 8. Other types cost their count times their
                    // resources config's Diamond value.
                    text += Mathf.CeilToInt(item.GetNum() * GameConfigValuesManager.Instance.GetFloatValue("CoinPrice"));
                }
                else
                {
                    ResourcesConfig resourcesConfig = ResourcesManager.Instance.GetResourcesConfigById(item.GetItemType());
                    text += item.GetNum() * resourcesConfig.Diamond;
                }
            }
            return text;
        }

        private IEnumerator _OpenShopPanel()
        {
            // This coroutine runs on UIManager, not on this panel, which the CloseAllUI call may
            // close. It closes the open UI and waits one frame before creating the shop panel.
            UIManager.GetInstance().CloseAllUI(1);
            yield return null;
            ShopPanelController.Create(ShopType.BuyDiamond);
        }

        private void OnConfirmClick()
        {
            // The shop opens when item 102 itself is short or the shortfall price is not
            // affordable; only otherwise is the shortfall bought directly.
            if (resInfo.GetItem(102) != null || !KnapsackManager.Instance.IsDiamondEnough(CountResourcesPrice()))
            {
                UIManager.GetInstance().StartCoroutine(_OpenShopPanel());
                return;
            }

            SocketNetCommand command = new SocketNetCommand(21003, OnDiamondBuySuccess, null);
            // The request carries one {type, num} entry for each shortfall item.
            JsonValue jsonValue = JsonValue.Array();
            foreach (var item in resInfo.GetItems())
            {
                JsonValue js = new JsonValue();
                js.Add("type", item.GetItemType());
                js.Add("num", item.GetNum());
                jsonValue.Add(js);
            }
            command.AddField("buyInfo", jsonValue);
            SocketDelayManager.Instance.SendDelay(command, false);
        }

        private void OnDiamondBuySuccess(JsonValue json)
        {
            AudioManager.Instance.PlaySound("business", null, false);

            // The panel is closed and the returned currency is processed before the caller's
            // callback runs.
            mBehavior.GetComponent<UIComponent>().End();
            RewardManager.Instance.ProcessCurrency(json, null, null);
            if (onBtnClick != null)
            {
                onBtnClick();
            }
        }
    }
}
