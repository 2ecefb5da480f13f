/*
 * Chat tip strip on the main UI that previews the newest world chat line or trade listing. It
 * listens for world chat and buy info messages and fills either the chat panel or the business
 * panel through Init. isEnable holds the open state, is saved to the session, and is applied by
 * Refresh to the tween and the button background. Opening the strip also calls
 * MainUISingleToolController.Close with this strip, which the constructor registered there. Init
 * drops a message while the chat window or a guide panel is open, or when it repeats the last
 * group ID and time.
 */
using UnityEngine;
using System;
using Basic;

namespace Base
{
    public class MainChatController
        : LMonoBehaviour
        , IMainUISingleTool
    {
        #region Fields

        private const string GUI_PATH = "MainChatPanel";

        /// <summary>
        /// Set in the constructor and cleared in OnDestroy.
        /// </summary>
        public static MainChatController Instance;

        // 本地顯示
        public bool isEnable = true;

        private GameObject btnBG;

        private TweenPosition anim;
        private GameObject chatPanel;
        private ChatItem chatCtr;

        private GameObject businessPanel;
        private UILabel buyName;
        private KnapsackItemController resCtr;
        private KnapsackItemController costCtr;

        /// <summary>
        /// Group ID and time of the last shown message, used by Init to skip repeats. The start
        /// values (empty and -1) let the first message through unless it carries exactly those
        /// values.
        /// </summary>
        private string preGpId = string.Empty;
        private long preTime = -1;
        private Coroutine col;

        #endregion Fields

        #region Constructors

        public MainChatController(LSharpBehavior lsb) : base(lsb)
        {
            Instance = this;

            // Registers the strip with the single-tool controller that Refresh calls on opening.
            MainUISingleToolController.Instance.Add(this);

            btnBG = mBehavior.GetCtrl("BtnBG");
            anim = mBehavior.GetCtrl("Info").GetComponent<TweenPosition>();
            chatPanel = mBehavior.GetCtrl("ChatPanel");
            chatCtr = LSharpHelper.GetLSharp<ChatItem>(mBehavior.GetCtrl("ChatItem"));
            businessPanel = mBehavior.GetCtrl("BusinessPanel");
            buyName = mBehavior.GetLabel("BuyName");
            mBehavior.GetTextPair("tips").Replace("chattips");

            resCtr = LSharpHelper.GetLSharp<KnapsackItemController>(mBehavior.GetCtrl("ResCtr"));
            costCtr = LSharpHelper.GetLSharp<KnapsackItemController>(mBehavior.GetCtrl("CostCtr"));

            EventDelegate.Add(mBehavior.GetBtn("Btn").onClick, OnItemClick);
            EventDelegate.Add(businessPanel.GetComponent<UIButton>().onClick, ChatController.GoBusiness);
            EventDelegate.Add(chatPanel.GetComponent<UIButton>().onClick, () => ChatController.Create());
            // The state saved in the session replaces the default of true before the first
            // Refresh.
            isEnable = SessionManager.GetInstance().GetEnableChatTips();
            Refresh();

            // OnDestroy removes these listeners using the same handlers.
            MessageManager.Instance.AddListener((int)MessageProtocol.WORLD_CHAT_MESSAGE, OnWorldChat);
            MessageManager.Instance.AddListener((int)MessageProtocol.BUY_INFO, OnBusinessChat);
        }

        #endregion Constructors

        #region Methods

        public static GameObject Create()
        {
            return AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
        }

        private void OnWorldChat(JsonValue json)
        {
            OnChatSuccess(ChatTipsType.WorldChat, json);
        }

        private void OnBusinessChat(JsonValue json)
        {
            OnChatSuccess(ChatTipsType.Business, json);
        }

        private void OnChatSuccess(ChatTipsType type, JsonValue json)
        {
            // forceshow is false here, so a repeated push is dropped.
            Init(json, type, false);
            // A new message opens the strip if it is hidden, but only when no other main tool is
            // open and the chat window is closed.
            if (!isEnable && !MainUISingleToolController.Instance.isToolActive && ChatController.Instance == null)
            {
                OnItemClick();
            }
        }

        private void OnItemClick()
        {
            // Flips isEnable; OnChatSuccess only calls this while the strip is hidden.
            isEnable = !isEnable;
            Refresh();
        }

        private void Refresh()
        {
            // The button background is visible only while the strip is hidden.
            btnBG.SetActive(!isEnable);
            // Every change is written to the session, and OnDestroy saves the session.
            SessionManager.GetInstance().SetEnableChatTips(isEnable);
            if (isEnable)
            {
                anim.PlayForward();
                MainUISingleToolController.Instance.Close(this);
            }
            else
            {
                anim.PlayReverse();
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            Instance = null;

            MessageManager.Instance.RemoveListener((int)MessageProtocol.BUY_INFO, OnBusinessChat);
            MessageManager.Instance.RemoveListener((int)MessageProtocol.WORLD_CHAT_MESSAGE, OnWorldChat);
            SessionManager.GetInstance().Save();
        }

        public void Init(JsonValue json, ChatTipsType type, bool forceshow = false)
        {
            // In these cases the stored ID and time are not updated either, so the same message
            // can show later.
            if (json.IsNull() || ChatController.Instance != null || GuidePanelController.Instance != null)
            {
                return;
            }

            // A message with the same gpId and time as the last one is ignored unless forceshow is
            // set. For example, two pushes with gpId "a" and time 100 show only once.
            if (preGpId.Equals(json.Get("gpId").GetString()) && preTime == json.Get("time").GetLong() && !forceshow)
            {
                return;
            }

            // Stored before the switch, so a type matching neither case still counts as shown.
            preGpId = json.Get("gpId").GetString();
            preTime = json.Get("time").GetLong();

            switch (type)
            {
                case ChatTipsType.Business:
                    InitBusiness(json);
                    break;

                case ChatTipsType.WorldChat:
                    InitChat(json);
                    break;
            }
        }

        private void InitBusiness(JsonValue json)
        {
            businessPanel.SetActive(true);
            chatPanel.SetActive(false);
            // resCtr shows the offered resource and amount, and costCtr shows allPrice as item
            // 101.
            resCtr.RefreshCost2(json.Get("rewardType").GetInt(), json.Get("num").GetInt());
            costCtr.Refresh(KnapsackItem.Create(101, json.Get("allPrice").GetInt()), false);
            
            buyName.text = json.Get("name").GetString();
        }

        private void InitChat(JsonValue json)
        {
            businessPanel.SetActive(false);
            chatPanel.SetActive(true);

            ChatInfo info = new ChatInfo(json, false);
            chatCtr.Refresh(info, ChatType.World, false, ChatInfoType.tips);
        }

        /// <summary>
        /// Always hides the strip, unlike OnItemClick, which toggles it.
        /// </summary>
        public void Close()
        {
            isEnable = false;
            Refresh();
        }

        #endregion Methods
    }
}
