using System;
using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// Holds what the chat panels show: world chat, private chats by partner, mail and interaction
    /// records, filled by server pushes (2 world chat, 3 private chat, 13 record, 14 mail). The
    /// limits are read from GameConfigValues.
    /// </summary>
    public class ChatManager : LMonoBehaviour
    {
        public static ChatManager Instance { get; private set; }

        /// <summary>
        /// Lowest price ratio of a buy order: the order pays at least the resource's TransactionMax
        /// per unit.
        /// </summary>
        public const int BUY_ORDER_TIMES = 1;

        public static int OPEN_ORDER_LEVEL { get { return GetConfig(GlobalJsonKey.OPEN_ORDER_LEVEL); } }

        /// <summary>
        /// Longest message, counting a character outside 0x00-0xFF as two.
        /// </summary>
        public static int CHAT_LENGTH { get { return GetConfig(GlobalJsonKey.CHAT_LENGTH); } }

        public static int BUY_CHAT_RES_MAX { get { return GetConfig(GlobalJsonKey.BUY_CHAT_RES_MAX); } }

        public static int BUY_CHAT_PRICE_RATIO_MAX { get { return GetConfig(GlobalJsonKey.BUY_CHAT_PRICE_RATIO_MAX); } }

        /// <summary>
        /// Seconds between two world chat messages.
        /// </summary>
        public int WorldChatCD { get { return GetConfig(GlobalJsonKey.WORLD_CHAT_CD); } }

        /// <summary>
        /// Most message rows a chat view keeps.
        /// </summary>
        public int chatListLimit { get { return GetConfig(GlobalJsonKey.CHAT_LIST_LIMIT); } }

        /// <summary>
        /// Most buy orders the player may have open.
        /// </summary>
        public int BuyChatMax { get { return GetConfig(GlobalJsonKey.BUY_CHAT_MAX); } }

        /// <summary>
        /// Game time from which the player may post to world chat again.
        /// </summary>
        public long NextWorldChatTime;

        /// <summary>
        /// Oldest first, at most WorldChatMaxCount messages.
        /// </summary>
        public List<ChatInfo> WorldChatList = new List<ChatInfo>();

        /// <summary>
        /// Any private chat, mail or record from someone else; the main screen shows a marker
        /// while the list of such messages is not empty.
        /// </summary>
        public event Action MessageNotifyInEvent;
        public event Action MailNotifyInEvent;
        public event Action WorldChatInEvent;

        /// <summary>
        /// Gets the partner's gpId, for messages in and out.
        /// </summary>
        public event Action<string> PrivateChatInEvent;

        private Dictionary<string, List<ChatInfo>> privateChatDic = new Dictionary<string, List<ChatInfo>>();
        private List<MailInfo> mailList = new List<MailInfo>();
        private List<RecordInfo> recordList = new List<RecordInfo>();
        private List<BasePlayerInfo> messageNotifyList = new List<BasePlayerInfo>();

        public ChatManager(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
            EventNotificationCenter.GetInstance().AddListener("player_info_clear", ClearPlayerInfo);
            MessageManager.Instance.AddListener(MessageProtocol.WORLD_CHAT_MESSAGE, OnWorldChat);
            MessageManager.Instance.AddListener(MessageProtocol.PRIVATE_CHAT_MESSAGE, OnPrivateChat);
            MessageManager.Instance.AddListener(MessageProtocol.RECORD_MESSAGE, OnRecord);
            MessageManager.Instance.AddListener(MessageProtocol.GET_MAIL_MESSAGE, OnMail);
        }

        private static int GetConfig(string key)
        {
            return GameConfigValuesManager.Instance.GetIntValue(key);
        }

        private void Clear()
        {
            Instance = null;
            ClearPlayerInfo();
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
            EventNotificationCenter.GetInstance().RemoveListener("player_info_clear", ClearPlayerInfo);
            MessageManager.Instance.RemoveListener(MessageProtocol.WORLD_CHAT_MESSAGE, OnWorldChat);
            MessageManager.Instance.RemoveListener(MessageProtocol.PRIVATE_CHAT_MESSAGE, OnPrivateChat);
            MessageManager.Instance.RemoveListener(MessageProtocol.RECORD_MESSAGE, OnRecord);
            MessageManager.Instance.RemoveListener(MessageProtocol.GET_MAIL_MESSAGE, OnMail);
        }

        private void ClearPlayerInfo()
        {
            NextWorldChatTime = 0;
            WorldChatList.Clear();
            privateChatDic.Clear();
            mailList.Clear();
            recordList.Clear();
            messageNotifyList.Clear();
        }

        #region World chat

        /// <summary>
        /// The player's own messages are added when sent, so their echo is skipped.
        /// </summary>
        private void OnWorldChat(JsonValue json)
        {
            ChatInfo info = new ChatInfo(json);
            if (!info.IsSelf())
            {
                AddWorldChat(info);
            }
        }

        private void AddWorldChat(ChatInfo info)
        {
            WorldChatList.Add(info);
            int max = GetConfig(GlobalJsonKey.WORLD_CHAT_MAX_COUNT);
            if (WorldChatList.Count > max)
            {
                WorldChatList.RemoveRange(0, WorldChatList.Count - max);
            }
            if (WorldChatInEvent != null)
            {
                WorldChatInEvent();
            }
        }

        /// <summary>
        /// Once the server takes the message, it joins the list, the cooldown starts and then
        /// onSuccess runs.
        /// </summary>
        public void SendWorldChat(string msg, Action onSuccess)
        {
            SocketNetCommand command = new SocketNetCommand(21242, (json) =>
            {
                NextWorldChatTime = GameManager.GetInstance().GetCurrentTime() + WorldChatCD;
                AddWorldChat(new ChatInfo(msg));
                if (onSuccess != null)
                {
                    onSuccess();
                }
            });
            command.AddField("msg", BJUtility.EncodeBase64(msg));
            SocketDelayManager.Instance.SendDelay(command, false);
        }

        /// <summary>
        /// Ends the cooldown now, after the player has paid to skip it.
        /// </summary>
        public void WorldChatCDClear()
        {
            NextWorldChatTime = GameManager.GetInstance().GetCurrentTime();
        }

        #endregion

        #region Private chat

        private void OnPrivateChat(JsonValue json)
        {
            ChatInfo info = new ChatInfo(json);
            info.IsNew = true;
            AddPrivateChat(info);
            AddMessageNotify(info);
        }

        public void NewSelfPrivateChat(string msg, BasePlayerInfo friendInfo)
        {
            AddPrivateChat(ChatInfo.CreateSelfPMChatInfo(msg, friendInfo));
        }

        /// <summary>
        /// Chats are kept under the partner's gpId, at most PrivateChatMaxCount each.
        /// </summary>
        private void AddPrivateChat(ChatInfo info)
        {
            List<ChatInfo> list = GetPrivateChatList(info);
            list.Add(info);
            int max = GetConfig(GlobalJsonKey.PRIVATE_CHAT_MAX_COUNT);
            if (list.Count > max)
            {
                list.RemoveRange(0, list.Count - max);
            }
            if (PrivateChatInEvent != null)
            {
                PrivateChatInEvent(info.GpId);
            }
        }

        /// <summary>
        /// The chat with this partner, oldest first; empty when there is none yet.
        /// </summary>
        public List<ChatInfo> GetPrivateChatList(BasePlayerInfo info)
        {
            if (!privateChatDic.ContainsKey(info.GpId))
            {
                privateChatDic.Add(info.GpId, new List<ChatInfo>());
            }
            return privateChatDic[info.GpId];
        }

        /// <summary>
        /// Unread messages from this partner.
        /// </summary>
        public int GetPrivateChatListCount(BasePlayerInfo info)
        {
            return GetPrivateChatList(info).FindAll(chat => chat.IsNew).Count;
        }

        public ChatInfo GetLastChat(BasePlayerInfo info)
        {
            List<ChatInfo> list = GetPrivateChatList(info);
            return list.Count > 0 ? list[list.Count - 1] : null;
        }

        /// <summary>
        /// One entry per partner chatted with: the last message, which carries the partner's
        /// name, icon and level. A new list on each call.
        /// </summary>
        public List<BasePlayerInfo> GetChatFriendList()
        {
            List<BasePlayerInfo> friends = new List<BasePlayerInfo>();
            foreach (List<ChatInfo> list in privateChatDic.Values)
            {
                if (list.Count > 0)
                {
                    friends.Add(list[list.Count - 1]);
                }
            }
            return friends;
        }

        #endregion

        #region Mail and records

        private void OnMail(JsonValue json)
        {
            MailInfo info = new MailInfo(json);
            info.IsNew = true;
            mailList.Add(info);
            if (MailNotifyInEvent != null)
            {
                MailNotifyInEvent();
            }
            AddMessageNotify(info);
        }

        public List<MailInfo> GetChatMailList()
        {
            return mailList;
        }

        public void DelMail(MailInfo info)
        {
            mailList.Remove(info);
        }

        public bool IsNewMailEmpty()
        {
            return !mailList.Exists(mail => mail.IsNew);
        }

        private void OnRecord(JsonValue json)
        {
            RecordInfo info = new RecordInfo(json);
            recordList.Add(info);
            AddMessageNotify(info);
        }

        /// <summary>
        /// Oldest first.
        /// </summary>
        public List<RecordInfo> GetRecordList()
        {
            return recordList;
        }

        public bool IsNewRecordEmpty()
        {
            return !recordList.Exists(record => record.IsNew);
        }

        #endregion

        #region Message notify

        private void AddMessageNotify(BasePlayerInfo info)
        {
            messageNotifyList.Add(info);
            if (MessageNotifyInEvent != null)
            {
                MessageNotifyInEvent();
            }
        }

        public bool IsMessageNotifyListEmpty()
        {
            return messageNotifyList.Count == 0;
        }

        /// <summary>
        /// Called when the player opens the chat panel.
        /// </summary>
        public void TryClearMessageNotify()
        {
            messageNotifyList.Clear();
        }

        #endregion
    }
}
