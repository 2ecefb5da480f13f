/*
 * Fills an NGUI grid with one row per record from ChatManager, reading the list from its end so
 * its last entry becomes the top row, and clears each shown record's IsNew flag. Rows are copied
 * from a hidden prefab only when the pool is short, reused on later calls, and any surplus rows
 * are hidden.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
    /// <summary>
    /// record 频道: who did what and when, newest first. Showing the list marks every record read.
    /// </summary>
    public class ChatRecordChanel : LMonoBehaviour
    {
        public static ChatRecordChanel Instance;

        private GameObject itemPrefab;
        private UIGrid itemParent;
        private List<GameObject> itemList = new List<GameObject>();

        public ChatRecordChanel(LSharpBehavior lsb) : base(lsb)
        {
            Instance = this;
            itemPrefab = mBehavior.GetCtrl("RecordItem");
            // The prefab stays hidden so it never shows as a row; copies are switched on one by
            // one in the loop.
            itemPrefab.SetActive(false);
            itemParent = mBehavior.GetGrid("RecordItem_Grid");
        }

        public override void OnDestroy()
        {
            Instance = null;
            base.OnDestroy();
        }

        /// <summary>
        /// Rows are pooled; each shows the player's name, the record's text ("record_type_" and
        /// the type number) and how long ago it happened.
        /// </summary>
        public void ShowRecordList()
        {
            List<RecordInfo> records = ChatManager.Instance.GetRecordList();
            for (int i = 0; i < records.Count; i++)
            {
                // Reverse index: with 3 records, row 0 shows records[2] and row 2 shows
                // records[0].
                RecordInfo record = records[records.Count - 1 - i];
                if (itemList.Count <= i)
                {
                    GameObject item = NGUITools.AddChild(itemParent.gameObject, itemPrefab);
                    // Zero-padded names ("00", "01") keep text order equal to row order up to 100
                    // rows.
                    item.name = i.ToString("D2");
                    itemList.Add(item);
                }
                long time = TimeHelper.ConvertToLong(record.Time);
                SetLabel(itemList[i], "Name", record.Name);
                SetLabel(itemList[i], "Desc", LanguageTool.GetText(string.Format("record_type_{0}", (int)record.Type)));
                // The second argument is the elapsed time, current time minus the record's time.
                SetLabel(itemList[i], "Time", Timer.GetDescByTime(time, GameManager.GetInstance().GetCurrentTime() - time, false));
                itemList[i].SetActive(true);
                record.IsNew = false;
            }
            // Hides rows left from a longer earlier list: with 5 pooled rows and 3 records, rows 3
            // and 4 are hidden.
            for (int i = records.Count; i < itemList.Count; i++)
            {
                itemList[i].SetActive(false);
            }
            itemParent.Reposition();
        }

        private void SetLabel(GameObject item, string name, string text)
        {
            UIHelper.FindChildDeep(item, name).GetComponent<UILabel>().text = text;
        }
    }
}
