/*
 * Builds mail rows from ChatManager's mail list. Refresh skips expired mails and hides the row at
 * that index if one exists. It grows the pool from a hidden template, refreshes and shows the live
 * rows, hides surplus rows and repositions the grid. A static Instance is set in the constructor
 * and cleared on destroy.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// 邮件列表信息
    /// </summary>
    public class ChatMailList : LMonoBehaviour
    {
        public static ChatMailList Instance;

        private GameObject itemPrefab;
        private UIGrid itemParent;
        private List<ChatMailItem> itemList = new List<ChatMailItem>();

        public ChatMailList(LSharpBehavior lsb) : base(lsb) 
        {
            Instance = this;

            itemPrefab = mBehavior.GetCtrl("MailItem");
            itemPrefab.SetActive(false);
            itemParent = mBehavior.GetGrid("MailItem_Grid");
        }

        public void Refresh()
        {
            List<MailInfo> infoList = ChatManager.Instance.GetChatMailList(); 
            for (int i = 0; i < infoList.Count; i++)
            {
                // Expired mails get no visible row but keep their index, so row i always matches
                // infoList[i].
                if (Timer.IsTimeOver(TimeHelper.ConvertToLong(infoList[i].EndTime),0))
                {
                    if (i < itemList.Count)
                    {
                        itemList[i].gameObject.SetActive(false);
                    }
                    continue;
                }
                // The loop also fills gaps left by skipped entries: with 2 rows and entry 4 live,
                // rows 2, 3 and 4 are created, and rows 2 and 3 stay inactive as clones of the
                // inactive template.
                while (itemList.Count <= i)
                {
                    GameObject item = NGUITools.AddChild(itemParent.gameObject, itemPrefab);
                    // The pool count before Add equals the new row's index, so names run "00",
                    // "01" and so on.
                    item.name = itemList.Count.ToString("D2");
                    itemList.Add(LSharpHelper.GetLSharp<ChatMailItem>(item));
                }

                itemList[i].Refresh(infoList[i]);
                itemList[i].gameObject.SetActive(true);
            }

            for (int i = infoList.Count; i < itemList.Count; i++)
            {
                itemList[i].gameObject.SetActive(false);
            }
            itemParent.Reposition();
        }

        public override void OnDestroy()
        {
            Instance = null;
            base.OnDestroy();
        }
    }
}
