/*
 * Hosts the chat panel with tabs for world chat, private chat, want-to-buy, mail and records, plus
 * a title bar and unread badges. The constructor resolves the widgets and seeds the mail and
 * record badges from ChatManager. It wires each tab's click to some mix of retitling the panel,
 * clearing that tab's badge and refreshing its channel singleton. One live panel is tracked in the
 * static Instance, set on construction and cleared on destroy. GoPrivateChat and GoBusiness reuse
 * that panel or create a new one, then switch tabs, while other code raises badges through the
 * Set...Notify methods.
 */
using UnityEngine;
namespace Base
{
    public class ChatController : LMonoBehaviour
    {

        private const string GUI_PATH = "ChatPanel";

        public static ChatController Instance;

        UIToggle worldChatToggle;
        UIButton topCloseBtn;
        UIToggle privateChatToggle;
        UIToggle businessToggle;
        UIToggle mailToggle;
        UIToggle recordToggle;
        UILabel titleLabel;
        GameObject chatMessageNotify;
        GameObject businessMessageNotify;
        GameObject mailMessageNotify;
        GameObject recordMessageNotify;

        GameObject leftBg;

        public ChatController(LSharpBehavior lsb)
            : base(lsb)
        {
            Instance = this;
            worldChatToggle = mBehavior.GetToggle("ChatTabWorldChat");
            privateChatToggle = mBehavior.GetToggle("ChatTabPrivateChat");
            businessToggle = mBehavior.GetToggle("ChatTabWantBuy");
            mailToggle = mBehavior.GetToggle("ChatTabMail");
            recordToggle = mBehavior.GetToggle("ChatTabRecord");
            topCloseBtn = mBehavior.GetBtn("Top_CloseBtn");
            titleLabel = mBehavior.GetLabel("ChatTitle");
            chatMessageNotify = mBehavior.GetCtrl("ChatMessageNotify");
            businessMessageNotify = mBehavior.GetCtrl("BusinessMessageNotify");
            mailMessageNotify = mBehavior.GetCtrl("MailMessageNotify");
            // The mail and record badges start visible when ChatManager still holds unseen mail or
            // records; the private and want-to-buy badges keep their state from the prefab.
            mailMessageNotify.SetActive(!ChatManager.Instance.IsNewMailEmpty());
            recordMessageNotify = mBehavior.GetCtrl("RecordMessageNotify");
            recordMessageNotify.SetActive(!ChatManager.Instance.IsNewRecordEmpty());
            EventDelegate.Add(worldChatToggle.GetComponent<UIButton>().onClick, delegate()
            {
                SetTitle(LanguageManager.GetInstance().GetText("world_chat"));
                ChatWorldChanel.Instance.Refresh();
            });
            EventDelegate.Add(businessToggle.GetComponent<UIButton>().onClick, delegate()
            {
                SetTitle(LanguageManager.GetInstance().GetText("want_to_buy"));
                SetBusinessNotify(false);
            });
            EventDelegate.Add(mailToggle.GetComponent<UIButton>().onClick, delegate()
            {
                SetTitle(LanguageManager.GetInstance().GetText("mail_title"));
                SetMailNotify(false);
                ChatMailChanel.Instance.ShowMailList();
            });
            EventDelegate.Add(recordToggle.GetComponent<UIButton>().onClick, delegate()
            {
                ChatRecordChanel.Instance.ShowRecordList();
                SetRecordNotify(false);
            });
            //设置为一对一私聊
            EventDelegate.Add(privateChatToggle.GetComponent<UIButton>().onClick, delegate()
            {
                SetTitle(LanguageManager.GetInstance().GetText("private_chat_list"));
                SetPrivateNotify(false);
                ChatPrivateChanel.Instance.ShowFriendList();
            });
            //默认显示世界聊天
            SetTitle(LanguageManager.GetInstance().GetText("world_chat"));

            MainUISingleToolController.Instance.Close(null);
        }

        public static ChatController Create()
        {
            GameObject resObject = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
            ChatController chatController = LSharpHelper.GetLSharp<ChatController>(resObject);
            return chatController;
        }


        public override void OnDestroy()
        {
            // Clearing Instance lets GoPrivateChat and GoBusiness tell that the panel is gone so
            // they create a fresh one.
            Instance = null;
            base.OnDestroy();
        }

        /// <summary>
        /// Sets the title text and shows the top close button only when showReturn is true. A
        /// non-null call is added to the button's onClick list next to any callbacks added earlier;
        /// it does not replace them.
        /// </summary>
        public void SetTitle(string content, bool showReturn = false, EventDelegate.Callback call = null)
        {
            titleLabel.text = content;
            topCloseBtn.gameObject.SetActive(showReturn);
            if (call != null)
            {
                EventDelegate.Add(topCloseBtn.onClick, call);
            }
        }

        /// <summary>
        /// The badge setters share one rule: showing a badge is skipped while its own tab is
        /// selected, since the user is already viewing it, but hiding always goes through. Private
        /// chat uses chatMessageNotify as its badge.
        /// </summary>
        public void SetPrivateNotify(bool active)
        {
            if (privateChatToggle.value && active)
                return;
            chatMessageNotify.SetActive(active);
        }

        public void SetMailNotify(bool active)
        {
            if (mailToggle.value && active)
                return;
            mailMessageNotify.SetActive(active);
        }

        public void SetBusinessNotify(bool active)
        {
            if (businessToggle.value && active)
                return;
            businessMessageNotify.SetActive(active);
        }

        public void SetRecordNotify(bool active)
        {
            if (recordToggle.value && active)
                return;
            recordMessageNotify.SetActive(active);
        }


        public void PrivateChatActive(BasePlayerInfo info)
        {

            // Clearing startsActive keeps the world tab from starting selected on a freshly
            // created panel, which would override the private tab that is set next.
            worldChatToggle.startsActive = false;
            privateChatToggle.Set(true);
            // Opens the one-to-one chat for info in the PrivateChatPanel child of this panel,
            // fetched from the panel's children rather than through the channel's static Instance.
            LSharpHelper.GetLSharp<ChatPrivateChanel>(mBehavior.GetCtrl("PrivateChatPanel")).ShowChatList(info);
        }

        /// <summary>
        /// 进入某个好友的一对一聊天
        /// </summary>
        /// <param name="info"></param>
        public static void GoPrivateChat(BasePlayerInfo info)
        {
            // Reuses the open panel if there is one; otherwise Create builds it and the same tab
            // switch runs on the new controller.
            if (Instance != null)
            {
                Instance.PrivateChatActive(info);
            }
            else
            {
                Create().PrivateChatActive(info);
            }
        }

        public void BusinessActive()
        {
            // This follows the same pattern as PrivateChatActive. The title is set here explicitly
            // because the tab's title handler is bound to the button click, not to the toggle
            // being set.
            worldChatToggle.startsActive = false;
            businessToggle.Set(true);
            SetTitle(LanguageManager.GetInstance().GetText("want_to_buy"));
        }

        /// <summary>
        /// 跳转到求购聊天界面
        /// </summary>
        public static void GoBusiness()
        {
            if (Instance != null)
            {
                Instance.BusinessActive();
            }
            else
            {
                Create().BusinessActive();
            }
        }
    }
}
