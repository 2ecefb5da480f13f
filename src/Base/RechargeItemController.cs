/*
 * Fills one cumulative recharge milestone row and lets the player claim its reward. Set shows the
 * required total and sizes the reward grid to the plain reward items plus the building items.
 * SetStatus picks one of three states: claimed, claimable, or in progress with the amount still
 * needed. Claiming sends a request with the reward id. On reply the rewards are applied,
 * RechargeRewardManager records the claim and the row is redrawn as claimed.
 */
using System;
using Basic;

namespace Base
{
    public class RechargeItemController : LMonoBehaviour
    {
        private UITable detailTable;
        private UILabel detailValue;
        private UIGridEx rewardGrid;
        private UnityEngine.GameObject getBtnObj;
        private UnityEngine.GameObject pbObj;
        private UILabel pbLabel;
        private UnityEngine.GameObject completedObj;

        private RechargeRewardConfig rechargeConfig;

        public RechargeItemController(LSharpBehavior behavior)
            : base(behavior)
        {
            detailTable = mBehavior.GetTabel("Detail");
            detailValue = mBehavior.GetLabel("Detail_Value");
            rewardGrid = mBehavior.GetChildComponent<UIGridEx>("RewardGrid");
            // OnInitializeItem fills rows by index and reads rechargeConfig, so Set assigns the
            // config before resizing the grid.
            rewardGrid.onInitializeItem = OnInitializeItem;
            getBtnObj = mBehavior.GetCtrl("GetBtn");
            pbObj = mBehavior.GetCtrl("ProgressBar");
            pbLabel = mBehavior.GetLabel("ProgressBar_Label");
            completedObj = mBehavior.GetCtrl("Completed");

            mBehavior.GetLabel("Detail_Label").text = LanguageTool.GetText(LanguageShopKeys.shop_recharge);
            mBehavior.GetLabel("Reward_Label").text = LanguageTool.GetText(LanguageShopKeys.shop_recharge_reward);
            mBehavior.GetLabel("GetBtn_Label").text = LanguageTool.GetText(LanguageShopKeys.shop_get_reward);
            mBehavior.GetLabel("Completed_Label").text = LanguageTool.GetText(LanguageShopKeys.shop_reward_got);

            EventDelegate.Add(mBehavior.GetBtn("GetBtn").onClick, OnGetBtnClick);
        }

        public void Set(RechargeRewardConfig config)
        {
            rechargeConfig = config;

            detailValue.text = rechargeConfig.RechargeMoney.ToString();
            detailTable.Reposition();

            rewardGrid.Resize(rechargeConfig.Reward.GetItems().Count + config.Reward.GetBuildItems().Count, false, false);
            SetStatus();
        }

        private void SetStatus()
        {
            // The claimed state is checked before the claimable one, so a claimed milestone never
            // shows the get button again even though the total still meets it.
            if (RechargeRewardManager.Instance.IsGot(rechargeConfig.ID))
            {
                getBtnObj.SetActive(false);
                pbObj.gameObject.SetActive(false);
                completedObj.SetActive(true);
            }
            else if (RechargeRewardManager.Instance.RechargeTotalMoney >= rechargeConfig.RechargeMoney)
            {
                getBtnObj.SetActive(true);
                pbObj.gameObject.SetActive(false);
                completedObj.SetActive(false);
            }
            else
            {
                getBtnObj.SetActive(false);
                pbObj.gameObject.SetActive(true);
                completedObj.SetActive(false);

                // Example: a milestone of 100 with 60 recharged leaves 40 still needed.
                int m = rechargeConfig.RechargeMoney - RechargeRewardManager.Instance.RechargeTotalMoney;
                pbLabel.text = string.Format(LanguageTool.GetText("recharge_reward_pb", m));
            }
        }

        private void OnInitializeItem(UnityEngine.GameObject obj, int index)
        {
            RewardType type = RewardType.Res;

            KnapsackItem item;
            int r = rechargeConfig.Reward.GetItems().Count;
            // Indexes below r are plain reward items and the rest are building items. With 3 items
            // and 2 buildings, index 4 maps to building item 1.
            if (index < r)
            {
                item = rechargeConfig.Reward.GetItems()[index];
            }
            else
            {
                type = RewardType.Build;
                item = rechargeConfig.Reward.GetBuildItems()[index-r];
            }

            RewardItemController reward = LSharpHelper.GetLSharp<RewardItemController>(obj);
            LSharpHelper.GetLSharp<RewardItemController>(obj).Refresh(item, type);
        }

        private void OnGetBtnClick()
        {
            SocketNetCommand command = new SocketNetCommand(22002, OnGetSuccess, null);
            command.AddField("rewardId", rechargeConfig.ID);
            SocketManager.GetInstance().Send(command);
        }

        private void OnGetSuccess(LitJson.JsonValue json)
        {
            // The claim is recorded locally after the currency is processed, so SetStatus then
            // takes the claimed branch.
            RewardManager.Instance.ProcessCurrency(json, getBtnObj.transform, null);
            RechargeRewardManager.Instance.NewRechargeRewardGet(rechargeConfig.ID);
            SetStatus();
        }
    }
}
