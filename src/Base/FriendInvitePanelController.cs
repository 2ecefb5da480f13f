/*
 * Runs the Facebook invite panel. The constructor registers for the "facebook_invite" event and
 * then asks MobileSDK for invitable friends. The result arrives in Init(List), which marks every
 * friend as checked in checkInviteDic and builds the grid. checkInviteDic is the source of truth,
 * and searching, refreshing and select-all rebuild or update the FriendInviteItems rows from its
 * keys. OnSend sends one batch of checked tokens as a game request and removes them from the
 * dictionary. Each "facebook_do_game_request" success sends the next batch, until the list is
 * empty or nothing checked remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Base;
using UnityEngine;
namespace Base
{
    public class FriendInvitePanelController : LMonoBehaviour
    {
        /// <summary>
        /// Used as the batch size when FriendManager.FBInviteLimit is 0.
        /// </summary>
        const int MAX_INVITE_NUM = 50;
        private const string GUI_PATH = "FriendInvitePanel";
        
        private UIToggle allToggle;
        private UIInput searchInput;
        private UIGrid grid;
        private List<FacebookInviteInfo> mInviteList;
        private List<FriendInviteItems> itemList;
        public Dictionary<FacebookInviteInfo, bool> checkInviteDic;
        private int maxInviteCount = MAX_INVITE_NUM;
        public FriendInvitePanelController(LSharpBehavior lsb) : base(lsb)
        {

            lsb.GetLabel("Title").text = string.Format("※ {0} ※", LanguageTool.GetText("facebook_invitation"));
            lsb.GetLabel("Title1").text = LanguageTool.GetText("facebook_invite_title1");
            lsb.GetLabel("SendLabel").text = LanguageTool.GetText("chat_send");
            this.searchInput = lsb.GetUIInput("SearchInput");
            lsb.GetLabel("SearchInputLabel").text = LanguageTool.GetText("facebook_search_friend");
            allToggle = lsb.GetToggle("AllToggle");
            this.grid = lsb.GetGrid("Friend_Grid");

            EventDelegate.Add(lsb.GetBtn("SendBtn").onClick, this.OnSend);
            EventDelegate.Add(lsb.GetBtn("AllToggle").onClick,OnSelect );
            EventDelegate.Add(this.searchInput.onChange, this.OnSearch);
            // The listener is registered before the request is made, so that it is in place when
            // the reply arrives. OnDestroy removes both listeners.
            EventNotificationCenter.GetInstance().AddListener<List<FacebookInviteInfo>>(
                "facebook_invite", Init);
            MobileSDK.GetInvitableFriends();
            EventNotificationCenter.GetInstance().AddListener("facebook_do_game_request", OnRequestSuccess);

        }
        public static void Create()
        {
            AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
        }
        
        private void Init(List<FacebookInviteInfo> inviteList)
        {
            itemList = new List<FriendInviteItems>();
            checkInviteDic = new Dictionary<FacebookInviteInfo, bool>();
            // The dictionary and row list are created before this check, so later handlers find
            // them non-null even when the grid is missing.
            if (!this.grid)
            {
                return;
            }
            UIEndlessList list = this.grid.GetComponent<UIEndlessList>();
            mInviteList = inviteList;
            int num = (int)(inviteList.Count / 2f) + 1;
            for (int i=0;i<inviteList.Count;i++)
            {
                checkInviteDic[inviteList[i]] = true;
            }
            OnRefreshList();

        }

        private void OnRequestSuccess()
        {
            WeakTipController.Create(LanguageManager.GetInstance().GetText("invite_friend_success"));
            // mInviteList holds the friends left after the last refresh, so the panel closes once
            // every friend has been sent.
            if (mInviteList.Count == 0)
            {
                this.Behavior.GetComponent<UIComponent>().End();
                return;
            }
            OnRefreshList();
            // This chains the batches. For example, with 120 checked and a batch size of 50,
            // requests go out for 50, 50 and then 20.
            OnSend();
        }

        private void IsActive()
        {
            
        }

        private void OnSend()
        {
            JsonValue json = JsonValue.Array();
            List<FacebookInviteInfo> removeList = new List<FacebookInviteInfo>();
            int count = 0;
            // A nonzero server limit replaces the batch size for this send and for later sends.
            if (FriendManager.Instance.FBInviteLimit!=0)
            {
                maxInviteCount = FriendManager.Instance.FBInviteLimit;
            }
            foreach (KeyValuePair<FacebookInviteInfo, bool> kv in checkInviteDic)
            {
                if (kv.Value)
                {
                    json.Add(kv.Key.Token);
                    removeList.Add(kv.Key);
                    count++;

                    if (count >= maxInviteCount)
                    {
                        break;
                    }
                }
            }
            // Removal happens after the loop, because changing a Dictionary while it is being
            // enumerated throws.
            for (int i = 0; i < removeList.Count;i++ )
            {
                checkInviteDic.Remove(removeList[i]);
            }
            OnRefreshList();
            BJDebug.LogCG("Count:"+json.GetLength()+"   "+JsonUtility.ToString(json));
            // With nothing checked, no request is made.
            if (json.GetLength() > 0)
            {
                MobileSDK.DoGameRequest(LanguageTool.GetText("facebook_invite_msg"), JsonUtility.ToString(json));
            }
        }

        private void OnSelect()
        {
            SetAllActive(allToggle.value);
        }

        /// <summary>
        /// Runs after any toggle click and after each rebuild. Writing each cell's toggle value
        /// back through ToggleVal copies it into checkInviteDic, and the select-all toggle ends up
        /// on only if no cell is unchecked. With no rows it ends up on.
        /// </summary>
        private void OnSelectChange()
        {
            bool isSelectAll = false;
            bool isAllCheck = true;
            for (int j = 0, cout = itemList.Count; j < cout; j++)
            {
                for (int i = 0; i < itemList[j].mItems.Count; i++)
                {
                    isSelectAll = itemList[j].mItems[i].ToggleVal;
                    itemList[j].mItems[i].ToggleVal = isSelectAll;
                   
                    if (!isSelectAll &&  isAllCheck)
                    {
                        isAllCheck = false;
                    }
                }
            }
            allToggle.value = isAllCheck;
        }

        private void OnRefreshList()
        {
            // Old rows are removed before rebuilding from the dictionary's keys, so that removed
            // or filtered friends disappear.
            BJUtility.ClearChild(grid.gameObject);
            Init(checkInviteDic.Keys);
            OnSelectChange();
        }

        private void Init(Dictionary<FacebookInviteInfo, bool>.KeyCollection keyCollection)
        {
            // mInviteList is rebuilt from all keys, not only the ones matching the search.
            // OnRequestSuccess relies on this for its empty check.
            mInviteList.Clear();
            itemList.Clear();
            foreach(FacebookInviteInfo fi in keyCollection)
            {
                mInviteList.Add(fi);
            }

            // Row count for the endless list. For example, 5 friends give (int)2.5+1 = 3 rows, and
            // 4 friends also give 3, with the last row fully hidden.
            int num = (int)(keyCollection.Count / 2f) + 1;
            UIEndlessList list = this.grid.GetComponent<UIEndlessList>();

            List<FacebookInviteInfo> temp = new List<FacebookInviteInfo>();
            for (int i = 0; i < mInviteList.Count; i++)
            {
                // Filtering is by case-sensitive substring of the name, and an empty search keeps
                // everyone.
                if (string.IsNullOrEmpty(searchInput.value) || mInviteList[i].Name.Contains(searchInput.value) )
                {
                    temp.Add(mInviteList[i]);

                }
            }
            // The endless list calls this for each row it creates, passing the row index. Each row
            // reads its two friends from the filtered list, temp.
            list.Init(delegate(GameObject itemObj, int doubleIndex)
            {

                string key = string.Empty + searchInput.value;
                FriendInviteItems com = LSharpHelper.GetLSharp<FriendInviteItems>(itemObj).Init(temp, doubleIndex, key, OnSelectChange, this);
                itemList.Add(com);
            }, num);
        }
        private void OnSearch()
        {
            OnRefreshList();
        }

        private void SetAllActive(bool state)
        {
            // The keys are copied first, because assigning through the indexer while enumerating
            // the dictionary would throw.
            List<FacebookInviteInfo> temp = new List<FacebookInviteInfo>();
            foreach (KeyValuePair<FacebookInviteInfo, bool> kv in checkInviteDic)
            {
                temp.Add(kv.Key);
            }
            for (int n = 0; n < temp.Count; n++)
            {
                checkInviteDic[temp[n]] = state;
            }
            // Only rows that have been created are updated here. Later rows read the new value
            // from the dictionary when they are built.
            for (int j = 0, cout = itemList.Count; j < cout; j++)
            {
                for (int i = 0; i < itemList[j].mItems.Count; i++)
                {
                    itemList[j].mItems[i].ToggleVal = state;
                }
            }
        }
        public override void OnDestroy()
        {
            EventNotificationCenter.GetInstance().RemoveListener<List<FacebookInviteInfo>>(
                "facebook_invite", Init);
            EventNotificationCenter.GetInstance().RemoveListener("facebook_do_game_request",OnRequestSuccess);

        }

    }
}
