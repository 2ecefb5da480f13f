/*
 * One-to-one chat view with a single selected player. ShowChat stores the player, titles the chat
 * window with a back action to the friend list, and loads that player's messages. A private chat
 * arriving from the same player refreshes the list, and raises the private notification if the
 * panel is not visible. Sending encodes the text in Base64 into command 21243 and adds it to the
 * local history only after the server answers.
 */
using System;
using UnityEngine;

namespace Base
{
    public class PrivateChatPanel : LMonoBehaviour
    {
        #region Fields

        private PlayerIconController iconCtr;

        private ChatInfoController infoCtr;

        /// <summary>
        /// Current chat partner. ShowChat sets it, and both sending and refreshing need it.
        /// </summary>
        private BasePlayerInfo playerInfo;

        #endregion Fields

        #region Constructors

        public PrivateChatPanel(LSharpBehavior lsb) : base(lsb)
        {
            infoCtr = LSharpHelper.GetLSharp<ChatInfoController>(mBehavior.GetCtrl("PrivateChatInfoPanel"));
            infoCtr.Init(mBehavior.GetCtrl("PrivateScrollView"), OnSendClick, ChatType.OneOne);

            ChatManager.Instance.PrivateChatInEvent += OnPrivateChatIn;
        }

        #endregion Constructors

        #region Methods

        public override void OnDestroy()
        {
            ChatManager.Instance.PrivateChatInEvent -= OnPrivateChatIn;
        }

        public void ShowChat(BasePlayerInfo info)
        {
            playerInfo = info;
            ChatController.Instance.SetTitle(string.Format(LanguageManager.GetInstance().GetText("chat_with"), info.Name), true, ChatPrivateChanel.Instance.ShowFriendList);

            RefreshChatList();
        }

        private void RefreshChatList()
        {
            infoCtr.Refresh(ChatManager.Instance.GetPrivateChatList(playerInfo));
        }

        private void OnPrivateChatIn(string gpId)
        {
            // Messages from other players are ignored here.
            if (playerInfo != null && playerInfo.GpId.Equals(gpId))
            {
                RefreshChatList();
                if (!gameObject.activeInHierarchy)
                        ChatController.Instance.SetPrivateNotify(true);

            }
        }

        private void OnSendClick(string str)
        {
            SocketNetCommand send = new SocketNetCommand((short)21243, (json) =>
                                {
                                    // The history stores the original, unencoded text.
                                    ChatManager.Instance.NewSelfPrivateChat(str, playerInfo);
                                    infoCtr.ClearInput();
                                });
            // The message goes out Base64-encoded, addressed by the partner's GpId.
            send.AddField("msg", BJUtility.EncodeBase64(str));
            send.AddField("chatId", playerInfo.GpId);
            SocketDelayManager.Instance.SendDelay(send, false);
        }

        #endregion Methods
    }
}
