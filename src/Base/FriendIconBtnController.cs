/*
 * Builds and runs a pop-up menu of friend actions for one player. Create reuses the open
 * CreateInClickObjPosPanel instance or makes a new one, and Init fills the shared itemList with
 * buttons chosen by the player's type, NPC status and icon, then shows the panel at the given UI
 * world position. Each button handler closes the panel first and then hands the stored FriendInfo
 * to FriendManager, to the onPrivateChat callback, or to the icon explorer.
 */
using System;
using Base;

namespace Base
{
    public class FriendIconBtnController : BtnGridController
    {
        /// <summary>
        /// Set by the caller after Create. If it is null, the chat button does nothing and the
        /// panel stays open.
        /// </summary>
        public EventNotificationCenter.Callback<FriendInfo> onPrivateChat;
        private FriendInfo playerInfo;
        public FriendIconBtnController(LSharpBehavior behavior) : base(behavior)
        {

        }
        public static FriendIconBtnController Create(FriendInfo info, UnityEngine.Vector3 uiWorldPos, SystemDelegate.VoidDelegate onClose = null)
        {
            FriendIconBtnController ctrl;
            // Reusing the open instance assumes it is a FriendIconBtnController, because the cast
            // throws for any other type.
            if (CreateInClickObjPosPanel.Instance == null)
            {
                ctrl = Create<FriendIconBtnController>();
            }
            else
            {
                ctrl = (FriendIconBtnController)CreateInClickObjPosPanel.Instance;
            }
            ctrl.Init(info, uiWorldPos, onClose);
            return ctrl;
        }

        public void Init(FriendInfo info, UnityEngine.Vector3 uiWorldPos, SystemDelegate.VoidDelegate onClose)
        {
            playerInfo = info;
            // The list is cleared first so that a reused panel does not keep the previous player's
            // buttons.
            itemList.Clear();
            itemList.Add(new EnumBtnItem("friend_visit", OnVisitClick));

            // Add is offered only when the player is neither a friend nor followed (Attent).
            if (info.Type != (int)FriendType.Attent && info.Type != (int)FriendType.Friend)
            {
                itemList.Add(new EnumBtnItem("friend_add", OnAddClick));
            }

            // Remove is hidden for recommended strangers and for NPCs. Chat and the icon explorer are
            // hidden for NPCs as well.
            if (info.Type != (int)FriendType.Recommend && !FriendManager.Instance.IsNpc(info.GpId))
            {
                itemList.Add(new EnumBtnItem("friend_remove", OnDeleteClick));
            }
            if (!FriendManager.Instance.IsNpc(info.GpId))
            {
                itemList.Add(new EnumBtnItem("friend_private_chat", OnPrivateChatBtnClick));
            }

            // The explorer entry is offered only when PlayerIconController.IsInt rejects the icon
            // string.
            if (!PlayerIconController.IsInt(playerInfo.Icon) && !FriendManager.Instance.IsNpc(info.GpId))
            {
                itemList.Add(new EnumBtnItem("player_info_icon_explorer", OnExplorerClick));
            }
            InitPanel(uiWorldPos, onClose, true, false);
        }

        private void OnVisitClick()
        {
            if (playerInfo != null)
            {
                // The panel is closed before the request is sent, and every other handler here
                // follows the same order.
                End();
                FriendManager.Instance.VisitRequest(playerInfo.GpId, false);
            }
        }

        private void OnPrivateChatBtnClick()
        {
            if (playerInfo != null && onPrivateChat != null)
            {
                End();
                onPrivateChat(playerInfo);
            }
        }

        private void OnAddClick()
        {
            if (playerInfo != null)
            {
                End();
                FriendManager.Instance.AddFriendRequest(playerInfo.GpId, 1);
            }
        }

        private void OnDeleteClick()
        {
            if (playerInfo != null)
            {
                End();
                FriendManager.Instance.DeleteFriendRequest(playerInfo);
            }
        }

        private void OnExplorerClick()
        {
            if (playerInfo == null)
            {
                return;
            }
            // If the icon is not found by PicFileOper, the click is ignored and the menu stays
            // open.
            if (!PicFileOper.IsContainsIcon(playerInfo.Icon))
            {
                return;
            }
            mBehavior.GetComponent<UIComponent>().End();
            PlayerIconExplorerController.Create(playerInfo.Icon);
        }

        private void End()
        {
            mBehavior.GetComponent<UIComponent>().End();
        }
    }
}
