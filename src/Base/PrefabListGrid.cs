/*
 * Base grid whose InitPreList creates each prefab named in preList as a child named by its index,
 * then repositions the UIGrid.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
	public class PrefabListGrid : LMonoBehaviour
	{
		private UIGrid grid;

		private List<string> preList = new List<string> ();

		public PrefabListGrid (LSharpBehavior behavior) : base (behavior)
		{
			grid = mBehavior.GetComponent<UIGrid> ();
		}

		protected void InitPreList()
		{
			for(int i = 0; i < preList.Count; i++)
			{
				GameObject prefab = AssetBundleLoad.Instance.CreateGameObject(preList[i]);
				prefab.ResetTransform(gameObject);
				prefab.name = i.ToString();
			}
			grid.Reposition();
		}
	}
}
