/*
 * Pops up the action menu for a player avatar in chat: visit, add friend, private chat and view
 * avatar. Create reuses the existing CreateInClickObjPosPanel instance if there is one, or else
 * creates a controller. Init then rebuilds the button list for that player and positions the panel
 * at the given point. Each action returns early on a null player, sends its request or opens its
 * view, and ends the panel's UIComponent.
 */
using UnityEngine;

namespace Base
{
    /// <summary>
    /// 聊天界面的好友按钮列表
    /// </summary>
    public class ChatIconBtnController : BtnGridController
    {
        private BasePlayerInfo playerInfo;

        public ChatIconBtnController(LSharpBehavior behavior) : base(behavior)
        {
        }

        public static void Create(BasePlayerInfo info, Vector3 uiWorldPos, SystemDelegate.VoidDelegate onClose = null)
        {
            ChatIconBtnController ctr;
            if (CreateInClickObjPosPanel.Instance == null)
            {
                ctr = Create<ChatIconBtnController>();
            }
            else
            {
                ctr = (ChatIconBtnController)CreateInClickObjPosPanel.Instance;
            }
            ctr.Init(info, uiWorldPos, onClose);
        }

        public void Init(BasePlayerInfo info, Vector3 uiWorldPos, SystemDelegate.VoidDelegate onClose)
        {
            playerInfo = info;
            // The list is rebuilt from scratch on each Init, since the panel instance may be
            // reused for another player.
            itemList.Clear();
            itemList.Add(new EnumBtnItem("friend_visit", OnVisitClick));
            // Add friend is offered only when the player is in neither the Friend list nor the
            // Attent list.
            if (!FriendManager.Instance.Contains(FriendType.Friend, playerInfo.GpId) &&
                !FriendManager.Instance.Contains(FriendType.Attent, playerInfo.GpId))
            {
                itemList.Add(new EnumBtnItem("friend_add", OnAddFriendChatBtnClick));
            }
            itemList.Add(new EnumBtnItem("friend_private_chat", OnPrivateChatBtnClick));
            // The avatar viewer entry is offered only when PlayerIconController.IsInt reports that
            // Icon is not an integer value.
            if (!PlayerIconController.IsInt(playerInfo.Icon))
            {
                itemList.Add(new EnumBtnItem("player_info_icon_explorer", OnExplorerClick));
            }
            InitPanel(uiWorldPos, onClose);
        }

        void OnVisitClick()
        {
            if (playerInfo == null)
                return;
            FriendManager.Instance.VisitRequest(playerInfo.GpId, false);
            mBehavior.GetComponent<UIComponent>().End();
        }

        /// <summary>
        /// 私聊按钮的事件
        /// </summary>
        public void OnPrivateChatBtnClick()
        {
            if (playerInfo == null)
                return;
            ChatController.GoPrivateChat(playerInfo);
            mBehavior.GetComponent<UIComponent>().End();
        }

        //加好友按钮的事件
        public void OnAddFriendChatBtnClick()
        {
            if (playerInfo == null)
                return;
            FriendManager.Instance.AddFriendRequest(playerInfo.GpId, 1);
            mBehavior.GetComponent<UIComponent>().End();
        }

        //打开到头像预览界面
        public void OnExplorerClick()
        {
            if (playerInfo == null)
                return;
            // If PicFileOper does not contain the icon, the click does nothing and the menu stays
            // open.
            if (!PicFileOper.IsContainsIcon(playerInfo.Icon))
            {
                return;
            }
            mBehavior.GetComponent<UIComponent>().End();
            PlayerIconExplorerController.Create(playerInfo.Icon);
        }

    }
}
