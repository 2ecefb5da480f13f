/*
 * List entry for another player, showing the icon and name set by Refresh; tapping it opens a
 * FakePlayerController panel for the stored info.
 */
using UnityEngine;

namespace Base
{
    public class FakePlayerItem : LMonoBehaviour
    {
        private PlayerIconController iconCtrl;
        private FakePlayerInfo PlayerInfo;
        private UIButton IconBtn;
        private UILabel playerName;
        public FakePlayerItem(LSharpBehavior behavior) :base(behavior)
        {
            // The icon controller is read from an existing IconPrefab child rather than created.
            iconCtrl = mBehavior.GetCtrl("IconPrefab").GetLSharp<PlayerIconController>();
            // The UIButton sits on the item's own object, so the whole item is the tap target.
            IconBtn = gameObject.GetComponent<UIButton>();
            EventDelegate.Add(IconBtn.onClick, OnIconClick);
            playerName = mBehavior.GetLabel("Name_Label");
        }

        public void Refresh(FakePlayerInfo playerInfo)
        {
            this.PlayerInfo = playerInfo;
            iconCtrl.Set(this.PlayerInfo.GpId, this.PlayerInfo.Icon);
            playerName.text = this.PlayerInfo.Name;
        }

        public void OnIconClick()
        {
            // Each tap creates a new panel for whatever info the last Refresh stored.
            FakePlayerController.Create(this.PlayerInfo);
        }
    }
}
