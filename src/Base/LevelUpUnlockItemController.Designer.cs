using System;
using UnityEngine;
using SystemObject = System.Object;

namespace Base
{
	public partial class LevelUpUnlockItemController
	{
		UISprite resIcon;
		UISprite buildIcon;
		GameObject newObj;
		UILabel nameLabel;

		void InitCom()
		{
			resIcon = mBehavior.GetSprite("ResIcon");
			buildIcon = mBehavior.GetSprite("BuildIcon");
			nameLabel = mBehavior.GetLabel("NameLabel");

			newObj = mBehavior.GetCtrl("New");
		}
	}
}
