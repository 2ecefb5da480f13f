/*
 * World chat tab of the chat window. It feeds ChatManager's world chat list into a
 * ChatInfoController and refreshes whenever ChatManager raises WorldChatInEvent. A cooldown
 * coroutine running on ChatController hides input and shows the time left and the price to clear
 * it, until NextWorldChatTime passes. The clear button asks for confirmation, checks the cost and
 * sends command 21245, after which ChatManager clears the cooldown. Sending is ignored during
 * cooldown, and a successful send restarts the coroutine.
 */
using System.Collections;
using UnityEngine;
using Basic;

namespace Base
{
    public class ChatWorldChanel : LMonoBehaviour
    {
        #region Fields

        public static ChatWorldChanel Instance;
        private ChatInfoController infoCtr;

        private GameObject cdPanel;
        private UILabel cdTimeLabel;
        private UILabel cdClearLabel;
        private UIButton cdClearBtn;
        private KnapsackItemController cdClearCost;

        #endregion Fields

        #region Constructors

        public ChatWorldChanel(LSharpBehavior lsb) : base(lsb)
        {
            Instance = this;
            // 世界聊框
            infoCtr = LSharpHelper.GetLSharp<ChatInfoController>(mBehavior.GetCtrl("WorldChatInfo"));
            // Text sent from the input box arrives at OnSendBtnClick.
            infoCtr.Init(mBehavior.GetCtrl("WorldScrollView"), OnSendBtnClick, ChatType.World);

            // cd面板
            cdPanel = mBehavior.GetCtrl("CDPanel");
            cdTimeLabel = mBehavior.GetLabel("CD_Label");
            cdClearBtn = mBehavior.GetBtn("CD_ClearBtn");
            cdClearLabel = mBehavior.GetLabel("CD_ClearBtn_Label");

            cdClearLabel.text = LanguageTool.GetText("release_cd");
            UIHelper.SetGreenBtnLabel(cdClearLabel);

            cdClearCost = LSharpHelper.GetLSharp<KnapsackItemController>(mBehavior.GetCtrl("CostCtr"));
            // The first cost shown uses the full WorldChatCD value; _CD then replaces it with the
            // cost for the time actually left.
            CostInfo cost = TimeCostManager.Instance.GetCostByTime(TimeCostType.WorldChatCD, ChatManager.Instance.WorldChatCD);
            if (cost.GetItems().Count > 0)
                cdClearCost.Refresh(cost.GetItems()[0]);

            ChatManager.Instance.WorldChatInEvent += Refresh;

            EventDelegate.Add(cdClearBtn.onClick, OnCdClearBtnClick);
            Refresh();

            // Runs on ChatController.Instance, which must exist when this tab is built. With no
            // cooldown left, it simply hides the panel and enables input.
            ChatController.Instance.StartCoroutine(_CD());
        }

        public override void OnDestroy()
        {
            ChatManager.Instance.WorldChatInEvent -= Refresh;
            // The event is unsubscribed in every case; Instance and base cleanup run only while
            // mBehavior is still set.
            if (mBehavior != null)
            {
                Instance = null;
                base.OnDestroy();
            }
        }

        #endregion Constructors

        #region Methods

        private IEnumerator _CD()
        {
            cdPanel.SetActive(true);
            infoCtr.InputActive(false);
            // Time left is the next allowed send time minus the current game time; zero or less
            // means chat is open.
            long cd = ChatManager.Instance.NextWorldChatTime - GameManager.GetInstance().GetCurrentTime();
            while (cd > 0)
            {
                cdTimeLabel.text = Timer.GetFormatTime(cd, false);

                // The clear price is recomputed every 0.1 seconds as the time left shrinks.
                CostInfo cdCost = TimeCostManager.Instance.GetCostByTime(TimeCostType.WorldChatCD, (int)cd);
                if (cdCost.GetItems().Count > 0)
                    cdClearCost.Refresh(cdCost.GetItems()[0]);
                yield return new WaitForSeconds(0.1f);
                cd = ChatManager.Instance.NextWorldChatTime - GameManager.GetInstance().GetCurrentTime();
            }
            cdPanel.SetActive(false);
            infoCtr.InputActive(true);
        }

        public void Refresh()
        {
            PlayerIconManager.Instance.ClearCtrlList();
            infoCtr.Refresh(ChatManager.Instance.WorldChatList);
        }

        private void OnCdClearBtnClick()
        {
            // The cost is fixed at click time and passed to the confirm dialog.
            long currentTime = ChatManager.Instance.NextWorldChatTime - GameManager.GetInstance().GetCurrentTime();
            CostInfo cost = TimeCostManager.Instance.GetCostByTime(TimeCostType.WorldChatCD, (int)currentTime);

            ChatCDClearConfirmController.Create(() => OnCdClear(cost), cost);
        }

        private void OnCdClear(CostInfo cost)
        {
            if (RewardManager.Instance.CostCheck(cost, true))
            {
                // If the cooldown ended while the dialog was open, the dialog closes without
                // sending.
                if (ChatManager.Instance.NextWorldChatTime <= GameManager.GetInstance().GetCurrentTime())
                {
                    ChatCDClearConfirmController.Instance.OnEnd();
                    return;
                }

                SocketNetCommand command = new SocketNetCommand((short)21245, (json) =>
                {
                    // The server response is applied as a currency change before the cooldown is
                    // cleared locally.
                    RewardManager.Instance.ProcessCurrency(json, null, null);
                    ChatManager.Instance.WorldChatCDClear();
                    ChatCDClearConfirmController.Instance.OnEnd();
                });
                SocketDelayManager.Instance.SendDelay(command, false);
            }
        }

        private void OnSendBtnClick(string str)
        {
            if (ChatManager.Instance.NextWorldChatTime > GameManager.GetInstance().GetCurrentTime())
            {
                return;
            }

            // Newlines and tabs are removed and the ends trimmed, so " hi\n there\t" becomes "hi
            // there".
            str = str.Replace("\n", string.Empty).Replace("\t", string.Empty).Trim();
            ChatManager.Instance.SendWorldChat(str, () =>
            {
                infoCtr.ClearInput();
                // Starts a new countdown for the cooldown created by this send.
                ChatController.Instance.StartCoroutine(_CD());
            });
        }

        #endregion Methods
    }
}
