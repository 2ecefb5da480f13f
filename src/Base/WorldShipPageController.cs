/*
 * Fills one ship card from a ship id: its name, its icon, and either a select button or a lock
 * label, depending on whether the player's level has reached the ship's unlock level. Selecting
 * hands the id to WorldMapManager; its callback ends the enclosing UIComponent and refreshes the
 * player's ship display.
 */
using UnityEngine;

namespace Base
{	
	public class WorldShipPageController:LMonoBehaviour
	{
		private UILabel nameLabel;
		private UISprite icon, iconGray;
		
		private UILabel lockLabel;

		private GameObject selectObj, lockObj;

		private int shipId;

		public WorldShipPageController (LSharpBehavior behavior)
			:base(behavior)
		{
			nameLabel = mBehavior.GetLabel ("NameLabel");
			UIHelper.SetDarkGreenLabel (nameLabel);
			
			icon = mBehavior.GetSprite ("ShipIcon");
			iconGray = mBehavior.GetSprite ("ShipIconGray");
			
			lockLabel = mBehavior.GetLabel ("LockLabel");
			UIHelper.SetBrownLabel (lockLabel);

			selectObj = mBehavior.GetCtrl ("SelectBtn");
			lockObj = mBehavior.GetCtrl ("LockBtn");

			UILabel label2 = mBehavior.GetLabel ("SelectBtn_Label");
			label2.text = LanguageTool.GetText (LanguageShipKey.ship_use);
			UIHelper.SetYellowBtnLabel (label2);

			label2 = mBehavior.GetLabel ("LockBtn_Label");
			label2.text = LanguageTool.GetText (LanguageShipKey.ship_lock);
			UIHelper.SetGrayBtnLabel (label2);

			EventDelegate.Add(selectObj.GetComponent<UIButton>().onClick, OnSelectClick);
		}

		public void Active(bool active)
		{
			gameObject.SetActive (active);
		}

		//船只初始化
		public void Init(int id)
		{
			// An id of -1 marks an empty slot and only hides the card; shipId keeps its old value.
			gameObject.SetActive (id > -1);

			//预制无数据直接返回
			if (id == -1) {
				return;
			}

			shipId = id;

			Refresh ();
		}

		void Refresh()
		{
			nameLabel.text = GlobalFormat.ShipItemName (shipId);
			
			string iconPath = iconGray.spriteName = icon.spriteName = GlobalFormat.ShipSpriteName (shipId);
			icon.MakePixelPerfect ();
			iconGray.MakePixelPerfect ();
			
			int unlockLv = ShipyardManager.Instance.GetShipUnlockLv (shipId);
			// The color and gray icons share one sprite name, and only one is shown. With unlock
			// level 10 and player level 9, the card shows the gray icon, the lock button and the
			// lock text formatted with 10.
			bool isUnlock = PlayerLevelManager.Instance.currentLevel >= unlockLv;
			icon.gameObject.SetActive (isUnlock);
			iconGray.gameObject.SetActive (!isUnlock);
			
			lockObj.SetActive (!isUnlock);
			selectObj.SetActive (isUnlock);
			lockLabel.text = isUnlock ? 
				string.Empty : 
					string.Format (
						LanguageTool.GetText (LanguageShipKey.ship_lock_desc), unlockLv);
		}

		void OnSelectClick()
		{
			WorldMapManager.Instance.SelectShip (shipId, () => {
				gameObject.GetComponentInParent<UIComponent>().End ();

				PlayerInfoController.Instance.RefreshShip ();
			});
		}
	}
}
