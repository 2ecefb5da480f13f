/*
 * Builds the friend list shown in private chat, with the newest conversation first. Refresh sorts
 * ChatManager's friend list by last chat time and reuses pooled rows, cloning the hidden template
 * when more are needed. It then hides the leftover rows and repositions the grid.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Base
{
    /// <summary>
    /// 聊天里的好友列表
    /// </summary>
    public class ChatFriendList : LMonoBehaviour
    {
        private UIGrid itemParent;
        private GameObject itemPrefab;
        private List<ChatFriendItem> itemList = new List<ChatFriendItem>();

        public ChatFriendList(LSharpBehavior lsb) : base(lsb)
        {
            itemPrefab = mBehavior.GetCtrl("FriendItem");
            // The template row stays hidden; only its clones are ever shown.
            itemPrefab.SetActive(false);
            itemParent = mBehavior.GetGrid("FriendItem_Grid");
        }

        public void Refresh()
        {
            List<BasePlayerInfo> playerInfos = ChatManager.Instance.GetChatFriendList();
            playerInfos.Sort(delegate(BasePlayerInfo x, BasePlayerInfo y)
            {
                // y is compared to x, so the order is descending by last message time.
                return ChatManager.Instance.GetLastChat(y).Time.CompareTo(ChatManager.Instance.GetLastChat(x).Time);
            });
            for (int i = 0; i < playerInfos.Count; i++)
            {
                if (itemList.Count <= i)
                {
                    GameObject target = NGUITools.AddChild(itemParent.gameObject, itemPrefab);
                    // Clones are named by index with two digits, for example 00, 01 or 12.
                    target.name = i.ToString("D2");
                    itemList.Add(LSharpHelper.GetLSharp<ChatFriendItem>(target));
                }
                itemList[i].gameObject.SetActive(true);
                itemList[i].Refresh(playerInfos[i]);
            }

            // Rows past the current count stay pooled but hidden; for example, with 5 rows and 3
            // friends, rows 3 and 4 are hidden.
            for (int i = playerInfos.Count; i < itemList.Count; i++)
            {
                itemList[i].gameObject.SetActive(false);
            }

            itemParent.Reposition();
        }
    }
}
