/*
 * Shows the one item just bought from the shop. Create instantiates the panel and calls Init. The
 * constructor sets both title texts and spawns the effect. Init renders the first reward item with
 * an "X{0}" count format and processes the currency right away.
 */
using System;
using UnityEngine;
using Basic;

namespace Base
{
    public class ShopBuySuccessPanelController: LMonoBehaviour
    {
        private const string GUI_PATH = "ShopBuySuccessPanel";

        private KnapsackItemController rewardCtrl;
        public ShopBuySuccessPanelController(LSharpBehavior behavior): base(behavior)
        {
            rewardCtrl = mBehavior.GetCtrl("RewardItem").GetLSharp<KnapsackItemController>();
            mBehavior.GetTextPair("Title").Replace("shop_buy_success");
            mBehavior.GetTextPair("TitleSuccess").Replace("shop_buy_success_title");

            EffectHelper.Create("LevelUpPanel_effect_2", mBehavior.GetCtrl("Effect").transform);
        }

        public static void Create(RewardInfo rewardInfo)
        {
            GameObject obj = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
            ShopBuySuccessPanelController ctrl = obj.GetLSharp<ShopBuySuccessPanelController>();
            ctrl.Init(rewardInfo);
        }

        private void Init(RewardInfo reward)
        {
            rewardCtrl.format = "X{0}";
            // Only the first item is shown, so the reward must hold at least one item.
            rewardCtrl.Refresh(reward.GetItems()[0], false);
            // Unlike the reward list panel, this applies the currency as soon as the panel opens.
            RewardManager.Instance.ProcessCurrency(reward, null, null);
        }
    }
}
