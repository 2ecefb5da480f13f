/*
 * Creates the "OnlineGiftTip", "LoginTip" and "ActivitieTip" prefabs as children named "0", "1"
 * and "2", then flags the grid to reposition. InitPreList is declared new, so this class's own
 * list is used, not the base class's.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Base
{
	public class MainUITLGrid : PrefabListGrid
	{
		private UIGrid grid;
		private List<string> preList = new List<string>();

		public MainUITLGrid(LSharpBehavior behavior) : base(behavior){
			grid = mBehavior.GetComponent<UIGrid>();
			preList.Add("OnlineGiftTip");
			preList.Add("LoginTip");
			preList.Add("ActivitieTip");
			InitPreList();
		}

		protected new void InitPreList()
		{
			for(int i = 0; i < preList.Count; i++)
			{
				GameObject prefab = AssetBundleLoad.Instance.CreateGameObject(preList[i]);
				prefab.ResetTransform(gameObject);
				prefab.name = i.ToString();
			}
			grid.repositionNow = true;
		}
	}
}
