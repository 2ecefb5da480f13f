/*
 * Keeps a growing pool of ChatItemSelect rows under a UITable and maps a list of ChatInfo onto
 * them by index. Refresh clones new rows from a template loaded in the constructor, picks the self
 * or friend layout for each message and flags day changes in one-on-one chats. It then trims the
 * pool to ChatManager's limit, hides leftover rows and asks the table to reposition.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Base
{
    public class ChatItemList:LMonoBehaviour
    {
        private const string ITEM_GUI_PATH = "ChatItem";
        private GameObject itemPrefab;
        private UITable itemParent;
        private List<ChatItemSelect> itemList = new List<ChatItemSelect>();

        public ChatItemList(LSharpBehavior lsb):base(lsb)
        {
            itemPrefab = AssetBundleLoad.Instance.CreateGameObject(ITEM_GUI_PATH);
            itemPrefab.transform.parent = transform;
            // The template stays hidden and only serves as the source for NGUITools.AddChild
            // clones.
            itemPrefab.SetActive(false);
            itemParent = mBehavior.GetTabel("Item_Table");
        }

        public ChatType ListChatType { get; private set; }

       
        public void Refresh(List<ChatInfo> infoList,ChatType type = ChatType.World)
        {
            for (int i = 0; i < infoList.Count;i++ )
            {
                bool show = false;
                // A row is created only when the pool is shorter than the message list; otherwise
                // the existing row is reused.
                if (itemList.Count <= i)
                {
                    GameObject item = NGUITools.AddChild(itemParent.gameObject, itemPrefab);
                    item.name = i.ToString("D2");
                    itemList.Add(LSharpHelper.GetLSharp<ChatItemSelect>(item));
                }

                // The first row never shows a day label; later ones show it in one-on-one chats
                // when the Day value differs from the previous message's.
                if (i == 0)
                {
                    show = false;
                }
                else if (infoList[i].Time.Day != infoList[i - 1].Time.Day&&type == ChatType.OneOne)
                {   //1对1频道日期检测
                    show = true;
                }
                if (type == ChatType.OneOne)
                {
                    // Showing a one-on-one list marks its messages as no longer new.
                    infoList[i].IsNew = false;
                }

                // Rows are named with a zero-padded two-digit index, e.g. "07".
                itemList[i].gameObject.name = i.ToString("D2");
                itemList[i].gameObject.SetActive(true);
                LSharpHelper.GetLSharp<ChatItem>(itemList[i].GetObj(infoList[i].IsSend)).Refresh(infoList[i], type, show);
            }

            //限定聊天信息量，超出的部分隐藏
            if (itemList.Count > ChatManager.Instance.chatListLimit)
            {
                int deleteCount = itemList.Count - ChatManager.Instance.chatListLimit;
                for (int i = 0; i < deleteCount;i++ )
                {
                    NGUITools.Destroy(itemList[0].gameObject);
                    itemList.RemoveAt(0);
                }
            }

            for (int i = infoList.Count; i < itemList.Count; i++)
            {
                itemList[i].gameObject.SetActive(false);
            }
            // repositionNow makes the table lay out its children on its next update.
            itemParent.repositionNow = true;
        }
    }
}
