/*
 * Row shown for the player's own buy order. Refresh picks a status display from the order's status
 * and expiry. Clicking the row either cancels a selling order after a confirm dialog or collects a
 * finished one, and both go through the same order-change request. A successful reply processes
 * the currency reward and removes the row from the channel list.
 */
using System;

namespace Base
{
    public class BusinessChatItemSelf : BusinessChatItemBase
    {
        BJLanguageTextPair statusSuccess;
        BJLanguageTextPair statusFail;

        public BusinessChatItemSelf(LSharpBehavior lsb) : base(lsb)
        {
            statusSuccess = mBehavior.GetTextPair("StatusSuccess");
            statusSuccess.Replace("buy_chat_status_success");
            statusFail = mBehavior.GetTextPair("StatusFail");
            statusFail.Replace("buy_chat_status_fail");
        }

        public override void Refresh(BusinessItemInfo info)
        {
            base.Refresh(info);

            // The checks run in order: Sold wins over expiry, and expiry wins over Selling. A
            // status that matches none of them leaves the widgets as they were.
            if(info.Status == GoodsStatus.Sold)
            {
                statusSuccess.Active(true);
                statusFail.Active(false);
                costCtr.gameObject.SetActive(false);
                resCtr.numTxt.gameObject.SetActive(true);
            }
            else if(IsOutOfDate(info.Time))
            {
                statusSuccess.Active(false);
                statusFail.Active(true);
                costCtr.gameObject.SetActive(true);
                resCtr.numTxt.gameObject.SetActive(false);
            }
            else if(info.Status == GoodsStatus.Selling)
            {
                statusSuccess.Active(false);
                statusFail.Active(false);
                costCtr.gameObject.SetActive(true);
                resCtr.numTxt.gameObject.SetActive(true);
            }
        }

        protected override void OnTransBtnClick()
        {
            // Only Status is checked here, so an expired order that is still Selling opens the
            // cancel dialog. Every other status sends type 1.
            if(info.Status == GoodsStatus.Selling)
            {
                CancleOrder();
            }
            else
            {
                ReapSelfOrder();
            }
        }

        protected override void RefreshResNum()
        {
            if (info != null)
            {
                // The format is set before each Refresh so the count reads like X5.
                resCtr.format = "X{0}";
                resCtr.Refresh(info.ResID, info.Num);
            }
        }

        bool IsOutOfDate(long time)
        {
            // An order counts as expired once the current time reaches its Time, including the
            // exact moment.
            return GameManager.GetInstance().GetCurrentTime() >= time;
        }

        void ReapSelfOrder()
        {
            ChangeOrder(1);
        }

        void CancleOrder()
        {
            ConfirmDlg.CreateConfirm(gameObj =>
            {
                // ChangeOrder(2) runs only from the confirm callback, never directly from the
                // click.
                ChangeOrder(2);
            }, null, LanguageManager.GetInstance().GetText("cancle_order_detail"));
        }

        void ChangeOrder(int type)
        {
            SocketNetCommand cmd = new SocketNetCommand(21247, delegate (JsonValue json)
            {
                RewardManager.Instance.ProcessCurrency(json, transform);
                ChatBusinessChanel.Instance.RemoveItem(info);
            }, OnSendMsgFailed);
            cmd.AddField("orderId", info.OrderID);
            cmd.AddField("type", type);

            SocketManager.GetInstance().Send(cmd);
        }

        /// <summary>
        /// Unlike the other player's row, a failure here does not re-request the list.
        /// </summary>
        void OnSendMsgFailed(JsonValue json)
        {
            if (json.Get("sc").GetInt() == 1704)
            {
                WeakTipController.Create(LanguageManager.GetInstance().GetText("err_user_order_not_exist"));
            }
        }
    }
}
