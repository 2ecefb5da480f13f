/*
 * Drives one row of a friend list. The constructor fills the button labels, wires the giving, add
 * and visit buttons, and collects five type roots (FriendType1 to FriendType5), all hidden. Set
 * turns on the root for the given FriendType and moves the name label under it. It also shows the
 * giving button, or the "already given" mark, based on FriendManager. Button clicks go to the
 * public callbacks, passing the player's GpId, or for Facebook rows the LoginID.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
    public class FriendItem : LMonoBehaviour
    {

        /// <summary>
        /// Passes this item too, so the handler can call ShowFlower on it.
        /// </summary>
        public EventNotificationCenter.Callback<string, FriendItem> onGiving;

        public EventNotificationCenter.Callback<string> onAdd;

        public EventNotificationCenter.Callback<string> onVisit;

        public EventNotificationCenter.Callback<FriendInfo,Vector3> onIconClick;

        private FriendInfo friendInfo;
        private PlayerIconController iconCtrl;
        private UILabel nameLabel;
        private UILabel levelLabel;
        private Vector3 nameLabelPos;

        private GameObject flowerObj;
        private UIButton flowerBtn;
        private GameObject flowerHasObj; 

        private string loginID;

        /// <summary>
        /// Keys run from 1 to 5, so Set works only for a FriendType whose int value is in that
        /// range.
        /// </summary>
        private Dictionary<int, GameObject> typeRoot = new Dictionary<int, GameObject>();
        public FriendItem(LSharpBehavior behavior) : base(behavior)
        {

            this.nameLabel = mBehavior.GetLabel("Name");
            UIHelper.SetDarkGreenLabel(nameLabel);
            nameLabelPos = nameLabel.transform.localPosition;
            this.levelLabel = mBehavior.GetLabel("Level");
            this.iconCtrl = LSharpHelper.GetLSharp<PlayerIconController>(mBehavior.GetCtrl("IconPrefab"));
            iconCtrl.Init(OnIconClick);
            mBehavior.GetLabel("FriendType1_Flower_Label").text = LanguageTool.GetText(LanguageFriendKeys.friend_giving);

            flowerBtn = mBehavior.GetBtn("FriendType1_FlowerBtn");
            EventDelegate.Add(flowerBtn.onClick, this.OnGiving);

            var label = mBehavior.GetLabel("FriendType1_Flower_Has_Label");
            label.text = LanguageTool.GetText(LanguageFriendKeys.friend_has_giving);
            flowerHasObj = mBehavior.GetCtrl("FriendType1_FlowerHasBtn");
            flowerHasObj.SetActive(false);

            mBehavior.GetLabel("FriendType2_WaitLabel").text = LanguageTool.GetText(LanguageFriendKeys.friend_wait);

            mBehavior.GetLabel("FriendType3_AddLabel").text = LanguageTool.GetText(LanguageFriendKeys.friend_add);
            EventDelegate.Add(mBehavior.GetBtn("FriendType3_AddBtn").onClick, this.OnAdd);

            mBehavior.GetLabel("FriendType4_AddLabel").text = LanguageTool.GetText(LanguageFriendKeys.friend_add);
            UIHelper.SetYellowBtnLabel( mBehavior.GetLabel("FriendType4_AddLabel")); 
            EventDelegate.Add(mBehavior.GetBtn("FriendType4_AddBtn").onClick, this.OnAdd);

            mBehavior.GetLabel("FriendType5_AddLabel").text = LanguageTool.GetText("friend_visit");
            EventDelegate.Add(mBehavior.GetBtn("FriendType5_AddBtn").onClick, this.OnVisit);

            for (int i = 0; i < 5; i++)
            {
                this.typeRoot.Add(i + 1, mBehavior.GetCtrl(string.Format("FriendType{0}", i + 1)));
                this.typeRoot[i + 1].SetActive(false);
            }


            // Kept hidden as a template. ShowFlower clones it for each effect.
            this.flowerObj = mBehavior.GetCtrl("flower");
            this.flowerObj.SetActive(false);
        }

        public void Set(FriendInfo info,FriendType type)
        {
            this.friendInfo = info;
            iconCtrl.Set(friendInfo.GpId+string.Empty,info.Icon);
            var isNpc = FriendManager.Instance.IsNpc(info.GpId);
            // NPCs never get the giving button.
            flowerBtn.gameObject.SetActive(!isNpc);
            var hasGiving = FriendManager.Instance.ContainsGive(info.GpId);
            if (hasGiving)
            {
                // When a gift has already been given, the button is hidden and the "already given"
                // marker is shown in its place.
                if (flowerBtn.gameObject.activeSelf) flowerBtn.gameObject.SetActive(false);
                flowerHasObj.SetActive(true);
            }
            this.nameLabel.text = info.Name;
            this.levelLabel.text = info.Level +string.Empty;
            this.typeRoot[(int)type].SetActive(true);
            // The name label is moved under the chosen type root, so it shows and hides with that
            // root.
            UIHelper.ResetTransform(nameLabel.gameObject, typeRoot[(int)type], true);
            // For NPC rows the name is moved 30 units below its design position. Other rows
            // restore the position saved in the constructor.
            nameLabel.transform.localPosition = isNpc ? new Vector3(nameLabelPos.x, nameLabelPos.y - 30, 0)
                   : nameLabelPos;
        }

        public void Set(FacebookFriendInfo info)
        {
            this.nameLabel.text = info.Name;
            this.iconCtrl.SetFbIcon(info.ImageUrl);
            // Only this overload sets loginID, so OnVisit sends a value only for Facebook rows.
            this.loginID = info.LoginID;
            FriendType type = FriendType.Facebook;
            this.typeRoot[(int)type].SetActive(true);
            UIHelper.ResetTransform(nameLabel.gameObject, typeRoot[(int)type], true);
        }

        public void ShowFlower(RewardInfo info)
        {
            // The clone is destroyed after 3 seconds, and the reward tween starts at this row.
            GameObject obj = NGUITools.AddChild(this.gameObject, this.flowerObj);
            obj.SetActive(true);
            obj.AddComponent<AutoDestroy>().SetLifeTime(3f);
            TweenPanelController.Instance.Init(info, this.transform);
            // Running Set again as a Friend re-reads the giving state from FriendManager.
            Set(friendInfo, FriendType.Friend);
        }
        private void OnGiving()
        {
            if (this.onGiving != null)
            {
                // OnGiving, OnAdd and OnIconClick read friendInfo, which only Set(FriendInfo,
                // FriendType) assigns.
                this.onGiving.Invoke(this.friendInfo.GpId,this);
            }
        }

        private void OnAdd()
        {
            if (this.onAdd != null)
            {
                this.onAdd.Invoke(this.friendInfo.GpId);
            }
        }

        private void OnVisit()
        {
            if (this.onVisit != null)
            {
                this.onVisit.Invoke(this.loginID);
            }
        }
        private void OnIconClick()
        {
            if (this.onIconClick!=null)
            {
                // Sends the icon's world position so a menu can open next to it.
                this.onIconClick.Invoke(this.friendInfo, this.iconCtrl.transform.position);
            }
        }


    }

}
