/*
 * Form for publishing a buy order in the business chat channel. The user picks a resource in the
 * shared icon panel, then adjusts a count and a price ratio with repeat buttons. The total coin
 * price is count times the resource's TransactionMax times the ratio. Sending checks the order
 * limit and the coin cost, then sends command 21244. On success the form closes, the coin cost is
 * applied and the channel reloads its listings. The adjust and send handlers do nothing until a
 * resource with a nonzero ID is selected.
 */
using UnityEngine;

namespace Base
{
    public class PublishBuyInfoPanel : LMonoBehaviour
    {
        #region Fields

        /// <summary>
        /// Count restored each time a resource is chosen.
        /// </summary>
        private const int COUNT_DEFAULT_VALUE = 5;
        private UISprite iconSpr;
        private int countValue;
        private UILabel countLabel;

        private UILabel coinLabel;

        private ChatIconPanelController resSelectCtr;

        private ResourcesConfig curRes;
        /// <summary>
        /// Price multiplier. It resets to ChatManager.BUY_ORDER_TIMES on each selection and stays
        /// between that value and BUY_CHAT_PRICE_RATIO_MAX.
        /// </summary>
        private int ratio;

        #endregion Fields

        #region Constructors

        public PublishBuyInfoPanel(LSharpBehavior lsb) : base(lsb)
        {
            iconSpr = mBehavior.GetSprite("Icon");
            iconSpr.spriteName = string.Empty;
            countLabel = mBehavior.GetLabel("CountInputLab");
            coinLabel = mBehavior.GetLabel("CoinInputLab");

            // The resource picker lives on the ChatBusinessChanel behaviour, so that channel's
            // Instance must exist before this panel is built. The last argument hides the publish
            // form through the channel.
            resSelectCtr = LSharpHelper.GetLSharp<ChatIconPanelController>(ChatBusinessChanel.Instance.Behavior.GetCtrl("BusinessIconPanel"));
            resSelectCtr.Init(ChatBusinessChanel.Instance.Behavior.GetCtrl("BusinessScrollView").gameObject, OnResSelected, ChatType.Business,
                              () => ChatBusinessChanel.Instance.PublishInfoActive(false));

            UILabel labSend = mBehavior.GetLabel("SendBtnLab");
            labSend.text = LanguageTool.GetText("publish");
            UIHelper.SetGreenBtnLabel(labSend);

            var countReduceCtr = mBehavior.GetCtrl("CountReduceBtn").GetComponent<UIRepeatButton>();
            var countAddCtr = mBehavior.GetCtrl("CountAddBtn").GetComponent<UIRepeatButton>();
            var coinReduceCtr = mBehavior.GetCtrl("CoinReduceBtn").GetComponent<UIRepeatButton>();
            var coinAddCtr = mBehavior.GetCtrl("CoinAddBtn").GetComponent<UIRepeatButton>();
            // All four adjust buttons share a longPressDuration of 0.5.
            coinAddCtr.longPressDuration = coinReduceCtr.longPressDuration = countAddCtr.longPressDuration = countReduceCtr.longPressDuration = 0.5f;

            EventDelegate.Add(countReduceCtr.onClick, () => OnCountBtnClick(-1));
            EventDelegate.Add(countAddCtr.onClick, () => OnCountBtnClick(1));
            EventDelegate.Add(coinReduceCtr.onClick, () => OnCoinBtnClick(-1));
            EventDelegate.Add(coinAddCtr.onClick, () => OnCoinBtnClick(1));
            EventDelegate.Add(mBehavior.GetBtn("SendBtn").onClick, OnSendBtnClick);

            SetActive(false);
        }

        #endregion Constructors

        #region Methods

        private void OnCountBtnClick(int value)
        {
            if (curRes == null || curRes.Id == 0)
            {
                return;
            }

            // A step that would leave the range 1 to BUY_CHAT_RES_MAX is dropped, but Refresh
            // still runs. For example, at count 1 pressing minus keeps 1.
            int tempValue = value + countValue;
            if (tempValue >= 1 && tempValue <= ChatManager.BUY_CHAT_RES_MAX)
            {
                countValue = tempValue;
            }
            Refresh();
        }

        private void OnCoinBtnClick(int value)
        {
            if (curRes == null || curRes.Id == 0)
            {
                return;
            }

            // Same range check as the count, applied to the ratio between BUY_ORDER_TIMES and
            // BUY_CHAT_PRICE_RATIO_MAX.
            int tempValue = ratio + value;
            if (tempValue >= ChatManager.BUY_ORDER_TIMES && tempValue <= ChatManager.BUY_CHAT_PRICE_RATIO_MAX)
            {
                ratio = tempValue;
            }
            Refresh();
        }

        private void OnResSelected(string strResId)
        {
            // The picker reports the ID as a string; int.Parse throws if it is not numeric.
            int id = int.Parse(strResId);
            curRes = ResourcesManager.Instance.GetResourcesConfigById(id);
            countValue = COUNT_DEFAULT_VALUE;
            ratio = ChatManager.BUY_ORDER_TIMES;
            Refresh();
        }

        private void Refresh()
        {
            // Expects curRes to be set; each caller reaches this only after a selection.
            iconSpr.spriteName = GlobalFormat.KnapsackItemFormat(curRes.Id);
            countLabel.text = string.Format("X{0}", countValue);
            coinLabel.text = AllPrice().ToString();
        }

        private void OnSendBtnClick()
        {
            if (curRes == null || curRes.Id == 0)
                return;

            // Stops once the channel's current order count has reached BuyChatMax.
            if (ChatBusinessChanel.Instance.CurBuyCount >= ChatManager.Instance.BuyChatMax)
            {
                WeakTipController.Create(LanguageManager.GetInstance().GetText("order_count_max"));
                return;
            }

            CostInfo cost = RuleInfo<CostInfo>.Create(KnapsackItem.Create((int)BaseKnapsackType.Coin, AllPrice()));
            // If CostCheck returns true, the command is sent at once. Otherwise sending is left to
            // CostCheck, which receives SendBuyCommand as its callback.
            if (RewardManager.Instance.CostCheck(cost, true, SendBuyCommand))
            {
                SendBuyCommand();
            }
        }

        private void SendBuyCommand()
        {
            // The cost is recomputed at send time, so a later send uses the current count and
            // ratio.
            CostInfo cost = RuleInfo<CostInfo>.Create(KnapsackItem.Create((int)BaseKnapsackType.Coin, AllPrice()));
            SocketNetCommand send = new SocketNetCommand((short)21244, (json) =>
            {
                ChatBusinessChanel.Instance.PublishInfoActive(false);
                RewardManager.Instance.ProcessCurrency(null, cost);
                ChatBusinessChanel.Instance.RequestInfo();
            }
            , OnSendMsgFailed);
            send.AddField("num", countValue);
            send.AddField("type", curRes.Id);
            send.AddField("allPrice", AllPrice());
            SocketManager.GetInstance().Send(send);
        }

        private int AllPrice()
        {
            // For example, count 5, TransactionMax 10 and ratio 2 give 100 coins.
            return countValue * curRes.TransactionMax * ratio;
        }

        private void OnSendMsgFailed(JsonValue json)
        {
            // Only status code 1703 shows a tip; other failures show nothing here.
            if (json.Get("sc").GetInt() == 1703)
            {
                WeakTipController.Create(LanguageManager.GetInstance().GetText("err_user_order_max"));
            }
        }

        /// <summary>
        /// 狀態更新
        /// </summary>
        public void SetActive(bool active)
        {
            // The picker and the form are shown or hidden together.
            resSelectCtr.SetActive(active);
            gameObject.SetActive(active);
        }

        #endregion Methods
    }
}
