/*
 * Row shown for another player's buy order, with a ratio badge and an avatar button. Clicking the
 * row first checks that the player has reached the order level. It then opens a confirmation
 * dialog whose callback checks that the player holds the requested resources and sends the fill
 * request. On success the currency reward is processed, the order is marked Sold and it is removed
 * from the channel list. On failure the channel list is requested again.
 */
using UnityEngine;

namespace Base
{
    public class BusinessChatItemOther : BusinessChatItemBase
    {
        UIButton iconBtn;
        UILabel ratioLabel;
        UISprite ratioBG;

        public BusinessChatItemOther(LSharpBehavior lsb) : base(lsb)
        {
            iconBtn = mBehavior.GetBtn("IconCtr");
            ratioLabel = mBehavior.GetLabel("RatioValue");
            ratioBG = mBehavior.GetSprite("RatioValue_BG");

            EventDelegate.Add(iconBtn.onClick, OnIconClick);
        }

        public override void Refresh(BusinessItemInfo info)
        {
            base.Refresh(info);

            ResourcesConfig config = ResourcesManager.Instance.GetResourcesConfigById(info.ResID);

            // Price*100/Num is integer division, and the result is then divided by the config's
            // TransactionMax. For example, Price 500, Num 10 and TransactionMax 50 give 5000/50 =
            // 100, so the label shows that value and the sprite becomes order_ratio_100.
            float percentages = info.Price * 100 / info.Num / config.TransactionMax;

            ratioLabel.text = GlobalFormat.PercentagesFormat(percentages);
            ratioBG.spriteName = string.Format("order_ratio_{0}", percentages);
        }

        protected override void OnTransBtnClick()
        {
            if (PlayerLevelManager.Instance.currentLevel < ChatManager.OPEN_ORDER_LEVEL)
            {
                WeakTipController.Create(LanguageManager.GetInstance().GetText("business_order_level"));
                return;
            }

            GetOrder();
        }

        protected override void RefreshResNum()
        {
           
            if(info != null)
            {
                resCtr.RefreshCost2(info.ResID, info.Num);
            }

        }

        private void GetOrder()
        {
            BusinessConfirmConrtroller.Create(gameObj =>
            {
                CostInfo costInfo = RuleInfo<CostInfo>.Create(KnapsackItem.Create(info.ResID, info.Num));

                // SendOrderCommand is reached either directly, when CostCheck returns true, or
                // through the callback handed to CostCheck.
                if (RewardManager.Instance.CostCheck(costInfo, true, () =>
                {
                    SendOrderCommand();
                }))
                {
                    SendOrderCommand();
                }
            }, info);
        }

        private void SendOrderCommand()
        {
            SocketNetCommand cmd = new SocketNetCommand(21246, delegate (JsonValue json)
            {
                RewardManager.Instance.ProcessCurrency(json, transform.GetComponentInParent<UIPanel>().transform);
                info.Status = GoodsStatus.Sold;
                ChatBusinessChanel.Instance.RemoveItem(info);
            }, OnSendMsgFailed);

            // The two fields identify the order being filled: the poster's GpId and the order's
            // OrderID.
            cmd.AddField("buyUserId", info.GpId);
            cmd.AddField("orderId", info.OrderID);

            SocketManager.GetInstance().Send(cmd);
        }

        void OnIconClick()
        {
            ChatIconBtnController.Create(info, iconBtn.transform.position);
        }

        void OnSendMsgFailed(JsonValue json)
        {
            // Status code 1704 shows the err_user_order_not_exist tip. Whatever the code, the list
            // is requested again so stale rows are replaced.
            if (json.Get("sc").GetInt() == 1704)
            {
                WeakTipController.Create(LanguageManager.GetInstance().GetText("err_user_order_not_exist"));
            }
            ChatBusinessChanel.Instance.RequestInfo();
        }
    }
}
