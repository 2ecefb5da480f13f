/*
 * Wraps one row of the invite grid, which holds two FriendInviteItem cells. Init maps the row
 * index onto the filtered friend list, binds each cell to its friend and the saved check state,
 * and hides any cell past the end of the list.
 */
using System;
using System.Collections.Generic;
using Base;
using UnityEngine;

namespace Base
{
    public class FriendInviteItems : LMonoBehaviour
    {
        public List<FriendInviteItem> mItems;
        public List<FacebookInviteInfo> mInfos;
        public FriendInvitePanelController mControl;
        public FriendInviteItems(LSharpBehavior behavior) : base(behavior)
        {
            InitStart();
        }

        private void InitStart()
        {
            GameObject inviteItemObj0 = base.mBehavior.GetCtrl("FriendInviteItem_0");
            GameObject inviteItemObj1 = base.mBehavior.GetCtrl("FriendInviteItem_1");
            mInfos = new List<FacebookInviteInfo>();
            mItems = new List<FriendInviteItem>();

            mItems.Add( BaseBehavior.GetControllerObj<FriendInviteItem>(inviteItemObj0) );
            mItems.Add( BaseBehavior.GetControllerObj<FriendInviteItem>(inviteItemObj1) );
              
        }
        public FriendInviteItems Init(List<FacebookInviteInfo> infos, int doubleIndex, string containStr, Action del, FriendInvitePanelController control)
        {
            this.mControl = control;

            for (int i = 0; i < 2; i++)
            {
                // The row at doubleIndex covers list positions doubleIndex*2 and doubleIndex*2+1.
                // For example, row 2 shows friends 4 and 5, and with 5 friends its second cell is
                // hidden.
                if (infos.Count > doubleIndex * 2 + i)
                {
                    mItems[i].Init(infos[doubleIndex * 2 + i], del, mControl);
                    mInfos.Add(infos[doubleIndex*2 + i]);
                    // This uses the indexer, so the friend must be a key of checkInviteDic or it
                    // throws. The panel builds the list from those keys.
                    mItems[i].ToggleVal = mControl.checkInviteDic[infos[doubleIndex * 2 + i]];
                    mItems[i].gameObject.SetActive(true);
                }
                else
                {
                    // The cell is hidden before it is cleared, because the ToggleVal setter only
                    // writes to the dictionary for an active cell. This way the earlier friend's
                    // saved state is left alone.
                    mItems[i].gameObject.SetActive(false);
                    mItems[i].ToggleVal = false;
                }
            }
            return this;
        }

    }
}
