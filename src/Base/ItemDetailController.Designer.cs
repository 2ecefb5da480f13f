using System;
using UnityEngine;
using SystemObject = System.Object;

namespace Base
{
	public partial class ItemDetailController
	{
		GameObject resObj;
		UITable table;
		GameObject timeObj;
		GameObject costObj;
		UITable resTable;
		GameObject storeObj;
		UILabel titleLabel;
		UILabel contentLabel;
		UILabel timeLabel;
		UILabel costLabel;
		UISprite storeSpr;
		UILabel storeLabel;
		UILabel storeNumLabel;

		void InitCom()
		{
			resObj = mBehavior.GetCtrl("KnapItem");
			table = mBehavior.GetTabel("Table");
			timeObj = mBehavior.GetCtrl("Time");
			costObj = mBehavior.GetCtrl("Cost");
			resTable = mBehavior.GetTabel("ResTable");
			storeObj = mBehavior.GetCtrl("Store");
			titleLabel = mBehavior.GetLabel("Title");
			UIHelper.SetDarkGreenLabel(titleLabel);
			contentLabel = mBehavior.GetLabel("Content");
			timeLabel = mBehavior.GetLabel("TimeLabel");
			UIHelper.SetRedNormalLabel(timeLabel);
			costLabel = mBehavior.GetLabel("CostLabel");
			UIHelper.SetBrownLabel(costLabel);
			costLabel.text = LanguageTool.GetText(LanguageItemDetailKeys.item_detail_cost);
			storeSpr = mBehavior.GetSprite("StoreSpr");
			storeLabel = mBehavior.GetLabel("StoreLabel");
			UIHelper.SetBrownLabel(storeLabel);
			storeNumLabel = mBehavior.GetLabel("StoreNumLabel");
			UIHelper.SetBrownLabel(storeNumLabel);
			storeLabel.text = LanguageTool.GetText(LanguageItemDetailKeys.item_detail_store);
			UIHelper.SetBrownLabel(storeLabel);
			Reset();
		}
	}
}
