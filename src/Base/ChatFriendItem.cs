/*
 * Renders one row of the private-chat friend list: avatar, name, level, unread count and the time
 * of the last message. Refresh fills the row from a BasePlayerInfo and from ChatManager's chat
 * data. Clicking the row opens that conversation, and clicking the avatar pops up the player
 * action menu at the avatar's position.
 */
using UnityEngine;
namespace Base
{
    public class ChatFriendItem : LMonoBehaviour
    {
        private UILabel nameLabel;
        private UILabel timeLabel;
        private UILabel levelLabel;
        private UILabel countLabel;
        private PlayerIconController iconCtr;
        private GameObject hit;

        private BasePlayerInfo playerInfo;

        public ChatFriendItem(LSharpBehavior lsb) : base(lsb)
        {
            nameLabel = mBehavior.GetLabel("Name");
            UIHelper.SetDarkGreenLabel(nameLabel);
            levelLabel = mBehavior.GetLabel("Icon_Level");
            timeLabel = mBehavior.GetLabel("Time");
            iconCtr = LSharpHelper.GetLSharp<PlayerIconController>(mBehavior.GetCtrl("IconCtr"));
            hit = mBehavior.GetCtrl("Hit");
            countLabel = mBehavior.GetLabel("Count");
            EventDelegate.Add(iconCtr.GetComponent<UIButton>().onClick, OnIconClick);
            EventDelegate.Add(mBehavior.GetBtn("BG").onClick, OnFriendBgBtnClick);
        }

        public void Refresh(BasePlayerInfo info)
        {
            gameObject.SetActive(true);
            playerInfo = info;



            {
                // When IsSend is set, the row shows the local player's own avatar, name and
                // current level instead of the fields in info.
                if (info.IsSend)
                {
                    iconCtr.Set(PlayerInfo.GetInstance().GetGpId(), PlayerInfo.GetInstance().GetIcon());
                    nameLabel.text = PlayerInfo.GetInstance().GetName();
                    levelLabel.text = PlayerLevelManager.Instance.currentLevel.ToString();
                }
                else
                {
                    iconCtr.Set(info.GpId, info.Icon);
                    nameLabel.text = info.Name;
                    levelLabel.text = info.Level.ToString();
                }
                // System senders get a reddish name; otherwise the label is reset to dark green,
                // because rows are reused for different players.
                if (info.IsSystem())
                {
                    UIHelper.SetReddishLabel(nameLabel);
                }
                else
                {
                    UIHelper.SetDarkGreenLabel(nameLabel);
                }
                // The unread count drives both the highlight and the count label; when the count
                // is zero, both are hidden.
                bool countActive = ChatManager.Instance.GetPrivateChatListCount(info) != 0;
                hit.SetActive(countActive);
                countLabel.gameObject.SetActive(countActive);
                countLabel.text = ChatManager.Instance.GetPrivateChatListCount(info).ToString();
                long longTime = TimeHelper.ConvertToLong(ChatManager.Instance.GetLastChat(info).Time);
                UIHelper.SetBrownLabel(timeLabel);
                // The last message time is shown relative to the game clock, passing the elapsed
                // value of current time minus message time.
                timeLabel.text = Timer.GetDescByTime(longTime, GameManager.GetInstance().GetCurrentTime() - longTime, false);
            }
        }

        private void OnFriendBgBtnClick()
        {
            // The icon controller list is cleared before switching to the conversation view.
            PlayerIconManager.Instance.ClearCtrlList();
            ChatPrivateChanel.Instance.ShowChatList(playerInfo);
        }

        /// <summary>
        /// 好友头像按钮点击事件
        /// </summary>
        void OnIconClick()
        {
            ChatIconBtnController.Create(playerInfo, iconCtr.transform.position);
        }
    }
}
