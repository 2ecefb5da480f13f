/*
 * One entry in the system icon grid: Refresh shows a sprite name and marks it selected when it
 * equals the player's current icon, and a click sends that icon to the server.
 */
using UnityEngine;

namespace Base
{
	public class SystemIconItem : LMonoBehaviour
	{

		private UISprite icon;

		private UISprite selected;

		private UIButton iconBtn;

		public SystemIconItem(LSharpBehavior behavior):base(behavior){
			icon=mBehavior.GetSprite("Icon");
			selected=mBehavior.GetSprite("select");
			iconBtn=mBehavior.GetBtn("Icon");
			if(iconBtn!=null)
			{
				EventDelegate.Add(iconBtn.onClick,OnIconBtnClick);
			}
		}

		private string iconId;

		public void Refresh(string iconName)
		{
			icon.spriteName=iconName;
			iconId=iconName;
			this.gameObject.SetActive(true);
			selected.gameObject.SetActive(PlayerInfo.GetInstance().GetIcon().Equals(iconName));
		}

		public void Hide()
		{
			this.gameObject.SetActive(false);
		}


		/// <summary>
		/// The local icon is set and the panel is closed only inside the command's success
		/// callback.
		/// </summary>
		void OnIconBtnClick()
		{
			PlayerIconManager.Instance.SetMyIconCommand (iconId, (JsonValue Json) => {
				PlayerInfo.GetInstance().SetIcon(iconId);
				SystemIconController.Instance.Close();
			});
		}

	}
}
