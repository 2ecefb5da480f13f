/*
 * Drives one selectable cell in the Facebook invite grid. It shows a friend's name and picture and
 * keeps its UIToggle in step with the panel's checkInviteDic. Init binds the cell to a
 * FacebookInviteInfo and the owning panel and restores the saved check state. A click on the
 * toggle runs the callback supplied by the panel, which copies toggle states back into the
 * dictionary.
 */
using System;
using System.Linq;
using Base;
using UnityEngine;
namespace Base
{
    public class FriendInviteItem : LMonoBehaviour
    {
        private PlayerIconController iconCtrl;
        private UILabel nameLabel;
        private UIToggle toggle;
        private FacebookInviteInfo inviteInfo;
        private Action onToggleClick;
        private FriendInvitePanelController mControl;
        
        public FriendInviteItem(LSharpBehavior behavior) : base(behavior)
        {
       
            this.nameLabel = base.mBehavior.GetLabel("Name");
            this.nameLabel.text = string.Empty;
            this.toggle = behavior.GetToggle("Toggle");
            this.iconCtrl = LSharpHelper.GetLSharp<PlayerIconController>(base.mBehavior.GetCtrl("IconPrefab"));
            // With the icon's collider off, clicks reach the cell's own toggle and not the icon.
            this.iconCtrl.GetComponent<BoxCollider>().enabled = false;
           
            EventDelegate.Add(behavior.GetBtn("Toggle").onClick, OnToggle);
        }
 
        public bool ToggleVal
        {
            get { return toggle != null && toggle.value; }
            set
            {
                // The setter only updates keys already in the dictionary and never adds one, and a
                // hidden cell, which may still hold an earlier friend, updates none.
                if (Avtive && mControl!=null&& mControl.checkInviteDic!=null && mControl.checkInviteDic.ContainsKey( inviteInfo))
                {
                    mControl.checkInviteDic[inviteInfo] = value;
                }

                this.toggle.value = value;
            }
        }

        public bool Avtive
        {
            get { return this.gameObject.activeSelf; }
            set { this.gameObject.SetActive(value); }
        }
        /// <summary>
        /// Reads from inviteInfo, so Init must have run first.
        /// </summary>
        public string Token
        {
            get 
            { return this.inviteInfo.Token; }
        }

        public void Init(FacebookInviteInfo info, Action toggleClick,FriendInvitePanelController control)
        {
            mControl = control;
            this.inviteInfo = info;
            this.nameLabel.text = this.inviteInfo.Name;

            // A null callback leaves any callback from an earlier Init in place.
            if (toggleClick != null)
            {
                onToggleClick = toggleClick;
            }
            BJDebug.LogWarning("invite friends");
            this.iconCtrl.SetFbIcon(info.ImageUrl);
            // The saved state is applied only if the dictionary already has this friend, and the
            // toggle otherwise keeps its current value.
            if (mControl.checkInviteDic.ContainsKey(inviteInfo))
            {
                toggle.value = mControl.checkInviteDic[inviteInfo];
            }
        }

        private void OnToggle()
        {

       
            if (onToggleClick!=null)
            {
                onToggleClick();
            }
         
        }

        /// <summary>
        /// Shows the cell only when the friend's name contains str. string.Contains does an
        /// ordinal, case-sensitive match, so "an" matches "Dan" but not "ANNA".
        /// </summary>
        public void Hide(string str)
        {
            Avtive = inviteInfo.Name.Contains(str);
        }

        public bool Contain(string str)
        {
            return inviteInfo.Name.Contains(str);
        }

    }
}
