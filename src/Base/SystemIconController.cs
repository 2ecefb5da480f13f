/*
 * Lists the built-in icons a player can choose. Init collects the integer sprite names from the
 * Icon sprite's atlas, leaving out SYSTEM_ICON and DEFAULT_ICON, and sizes ResGrid to that count.
 * Create reuses the open instance or instantiates the panel, and calls Init in both cases.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Base
{
	public class SystemIconController : LMonoBehaviour
	{

		const string GUI_PATH="SystemIconPanel";

		private UIGridEx resGrid;

		private UISprite Icon;

		private string SYSTEM_ICON="5000";
		private string DEFAULT_ICON="4001";

		List<string> atlasList=new List<string>();

		public SystemIconController(LSharpBehavior behavior):base(behavior)
		{

			Instance=this;
			Icon=mBehavior.GetSprite("Icon");
			UILabel title=mBehavior.GetLabel("Title");
			title.text=LanguageTool.GetText("system_icon_title");
			UIHelper.SetDarkGreenLabel(title);
			resGrid=mBehavior.GetChildComponent<UIGridEx>("ResGrid");
			resGrid.onInitializeItem=OnInitializeItem;

		}

		public static SystemIconController Instance { get; private set; }

		public static void Create()
		{
			// An open panel is refreshed in place instead of being created again.
			if(Instance!=null) 
			{
				Instance.Init();
			}
			else 
			{
				GameObject go=AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
				BaseBehavior.GetControllerObj<SystemIconController>(go).Init();
			}
		}

		public void Init()
		{
			int size=Icon.atlas.spriteList.Count;
			for(int i=0;i<size;i++)
			{
				if(!Icon.atlas.spriteList[i].name.Equals(SYSTEM_ICON)
					&&PlayerIconController.IsInt(Icon.atlas.spriteList[i].name)
					&&!Icon.atlas.spriteList[i].name.Equals(DEFAULT_ICON))
				{
					// The Contains check stops names from doubling when Init runs again on a
					// reused instance.
					if(!atlasList.Contains(Icon.atlas.spriteList[i].name))atlasList.Add(Icon.atlas.spriteList[i].name);
				}
			}
			resGrid.Resize(atlasList.Count,true,false);
		}

		/// <summary>
		/// Each grid item shows the atlas name at its index.
		/// </summary>
		void OnInitializeItem(GameObject obj,int index)
		{
			LSharpHelper.GetLSharp<SystemIconItem>(obj).Refresh(atlasList[index]);
		}

		public void Close()
		{
			this.GetComponent<UIComponent>().End();
		}

		/// <summary>
		/// Clearing Instance makes the next Create build a new panel.
		/// </summary>
		public override void OnDestroy ()
		{
			base.OnDestroy ();
			Instance = null;
		}

	}
}
