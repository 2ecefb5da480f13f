/*
 * Shows the invest activity panel, with one card per shop good of type 2 and 3. Prepare asks
 * ShopManager for both goods, and each reply lands in GetData, which stores the first config of
 * its list. Once both configs are stored, GetData fetches the card state from InvestManager and
 * then opens the panel. Init builds the cards from the stored configs and wires their buy and
 * claim events back to this panel, which forwards them to ShopManager and InvestManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
	public class InvestActivePanel : ActivePanel
	{
		public InvestActivePanel (LSharpBehavior behavior) : base (behavior)
		{
		}

		public override string Icon {
			get { return "emoji_28"; }
		}

		protected override bool delay {
			get {
				// Stays true until GetData has stored configs for both good types 2 and 3.
				return !shopConfigDic.ContainsKey (2) || !shopConfigDic.ContainsKey (3);
			}
		}

		private GameObject investObj;

		private readonly Dictionary<int, ShopConfig> shopConfigDic = new Dictionary<int, ShopConfig> ();

		protected override void Init ()
		{
			base.Init ();

			UILabel superLabel = mBehavior.GetLabel ("Info_Panel_4_Super_Title");
			superLabel.text = LanguageTool.GetText (LanguageActiveKeys.active_invest_super);

			UILabel info1Label = mBehavior.GetLabel ("Info_Panel_4_Title1");
			info1Label.text = LanguageTool.GetText (LanguageActiveKeys.active_invest_info1);

			UILabel info2Label = mBehavior.GetLabel ("Info_Panel_4_Title2");
			info2Label.text = LanguageTool.GetText (LanguageActiveKeys.active_invest_info2);

			investObj = mBehavior.GetCtrl ("InvestItem");

			UIGrid grid = mBehavior.GetGrid ("Info_Panel_4_Grid");

			GameObject go = null;
			InvestItem investItem = null;
			// Cards are built only from configs already in shopConfigDic, so this depends on
			// Prepare's replies having arrived first.
			foreach (var item in shopConfigDic.Values) {
				go = NGUITools.AddChild (grid.gameObject, investObj.gameObject);
				go.SetActive (true);
				investItem = go.GetLSharp<InvestItem> ();
				investItem.Refresh (item);
				investItem.onBuy += OnBuy;
				investItem.onGet += OnGet;
			}
			grid.Reposition ();
		}

		protected override void Prepare ()
		{
			base.Prepare ();

			ShopManager.Instance.GetGoodInfo (2, GetData);
			ShopManager.Instance.GetGoodInfo (3, GetData);
		}

		private void GetData (List<ShopConfig> goodList)
		{
			if (goodList != null && goodList.Count > 0) {
				// Only the first entry of each list is used, and good types other than 2 and 3 are
				// dropped.
				int goodsType = goodList [0].GoodType;

				if (goodsType == 2 || goodsType == 3) {
					shopConfigDic.Add (goodsType, goodList [0]);
				}
			}

			// Every reply runs this check, so only the reply that completes the pair starts the
			// card request; a null or empty list still reaches it.
			if (!delay)
				InvestManager.Instance.RequestCardInfo (delegate {
					Open (activeId);
				});
		}

		private void OnBuy (int goodType)
		{
			int ID = shopConfigDic.ContainsKey (goodType) ? shopConfigDic [goodType].ID : 0;

			if (ID > 0)
				ShopManager.Instance.BuyGoodCommand (shopConfigDic [goodType].ID, BuySuccess);
		}

		private void BuySuccess (ShopConfig shopConfig, RewardInfo rewardInfo)
		{
			InvestManager.Instance.BuySuccess (shopConfig.GoodType);
			RewardManager.Instance.ProcessCurrency (rewardInfo, (CostInfo)null, (Transform)null, (string)null);
		}

		private void OnGet (ShopConfig shopConfig, Action<RewardInfo> onSuccess)
		{
			InvestManager.Instance.GetRewardCommand (shopConfig, onSuccess);
		}
	}
}
