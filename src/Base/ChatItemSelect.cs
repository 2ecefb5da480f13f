/*
 * Each row holds a friend layout and a self layout; GetObj activates exactly one, chosen by
 * whether the local player sent the message, and returns it for the caller to fill.
 */
using UnityEngine;

namespace Base
{
    public class ChatItemSelect :LMonoBehaviour
    {
        GameObject friendItem;
        GameObject selfItem;
        public ChatItemSelect(LSharpBehavior lsb):base(lsb)
        {
            friendItem = mBehavior.GetCtrl("Chat_FriendItem");
            selfItem = mBehavior.GetCtrl("Chat_SelfItem");
        }

        public GameObject GetObj(bool isSelf)
        {
            friendItem.SetActive(!isSelf);
            selfItem.SetActive(isSelf);
            return isSelf ? selfItem:friendItem;
        }
    }
}
