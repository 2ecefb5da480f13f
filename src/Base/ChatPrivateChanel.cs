using UnityEngine;

namespace Base
{
    /// <summary>
    /// private chat 频道: the list of partners, or the chat with one of them.
    /// </summary>
    public class ChatPrivateChanel : LMonoBehaviour
    {
        public static ChatPrivateChanel Instance;

        private ChatFriendList friendList;
        private PrivateChatPanel chatPanel;

        public ChatPrivateChanel(LSharpBehavior lsb) : base(lsb)
        {
            Instance = this;
            friendList = LSharpHelper.GetLSharp<ChatFriendList>(mBehavior.GetCtrl("PC_FriendListPanel"));
            chatPanel = LSharpHelper.GetLSharp<PrivateChatPanel>(mBehavior.GetCtrl("PC_PrivateChatPanel"));
        }

        public override void OnDestroy()
        {
            Instance = null;
            base.OnDestroy();
        }

        public void ShowFriendList()
        {
            friendList.Refresh();
            friendList.gameObject.SetActive(true);
            chatPanel.gameObject.SetActive(false);
            ChatController.Instance.SetTitle(LanguageManager.GetInstance().GetText("private_chat_list"), false);
        }

        /// <summary>
        /// The chat view sets its own title, with a way back to the list.
        /// </summary>
        public void ShowChatList(BasePlayerInfo info)
        {
            friendList.gameObject.SetActive(false);
            chatPanel.gameObject.SetActive(true);
            chatPanel.ShowChat(info);
        }
    }
}
