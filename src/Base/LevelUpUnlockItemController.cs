/*
 * One cell of the level-up unlock grid, showing either a building or a resource. Pressing it opens
 * the shared item tooltip anchored to the cell, and releasing it hides the tooltip.
 */
using UnityEngine;
using SystemObject = System.Object;

namespace Base
{
	public partial class LevelUpUnlockItemController : LMonoBehaviour
	{
		int id;
		bool isBuild;
		Vector3 cellScale;
		
		public LevelUpUnlockItemController(LSharpBehavior behavior) : base(behavior)
		{
			InitCom();
			cellScale = transform.GetChild(0).localScale;
			UIEventListener.Get(gameObject).onPress = OnIconPress;
		}

		/// <summary>
		/// A perform id of -1 hides the cell by scaling its first child to zero, and the saved
		/// cellScale restores it on the next use.
		/// </summary>
		public void SetBuild(int performId,int num,bool isNew)
		{
			id = performId;
			if(performId == -1)
			{
				transform.GetChild(0).localScale = Vector3.zero;
				return;
			}
			transform.GetChild(0).localScale = cellScale;
			isBuild = true;
			buildIcon.gameObject.SetActive (true);
			resIcon.gameObject.SetActive (false);
			buildIcon.spriteName = performId.ToString();
			UIHelper.AdaptiveSprite(buildIcon);
			var name = LanguageTool.GetText(GlobalFormat.MapWidgetFormat(MapWidgetType.Building,performId));
			// The count suffix appears only for counts from 2 through 998.
			if(num > 1 && num < 999)
			{
				name += string.Format("X{0}",num);
			}
			nameLabel.text = name;
			newObj.SetActive(isNew);
		}

		void OnIconPress(GameObject obj,bool isPress)
		{
			// Cells emptied with -1 ignore presses.
			if(id == -1) return;
			if(isPress)
			{
				if(isBuild){
					ItemDetailController.ShowBuildDetail(gameObject,id);
				}
				else{
					ItemDetailController.ShowResDetail(gameObject,id,ItemDetailController.ItemDetailType.Warehouse);
				}
			}else{
				ItemDetailController.Hide();
			}
		}

		/// <summary>
		/// isBuild is cleared here, so a reused cell that last held a building opens the resource
		/// tooltip.
		/// </summary>
		public void SetRes(int resId)
		{
			id = resId;
			isBuild = false;
			transform.GetChild(0).localScale = cellScale;
			buildIcon.gameObject.SetActive (false);
			resIcon.gameObject.SetActive (true);
			resIcon.spriteName = GlobalFormat.KnapsackItemFormat(id);
			nameLabel.text = GlobalFormat.KnapsackItemName(id);
		}
	}
}
