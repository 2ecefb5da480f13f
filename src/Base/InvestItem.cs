/*
 * Drives one invest card: it fills labels from a ShopConfig and shows buy or claim buttons that
 * raise onBuy and onGet for the owning panel to handle. It listens to InvestManager.changeEvent
 * and redraws itself when the changed good type matches its own, and it stops listening in
 * OnDestroy. A successful claim plays the reward animation at this card's transform.
 */
using System;
using UnityEngine;

namespace Base
{
	public class InvestItem : LMonoBehaviour
	{
		public System.Action<int> onBuy;

		public System.Action<ShopConfig, System.Action<RewardInfo>> onGet;

		private UISprite bgSpr;

		private UIButton buyBtn;

		private UILabel buyLabel;

		private UIButton getBtn;

		private UILabel getLabel;

		private UILabel nameLabel;

		private UILabel dayLabel;

		private UILabel day2Label;

		private UILabel buyGiftNumLabel;

		private UILabel everyDayNumLabel;

		private ShopConfig shopConfig;

		private int totalDay;

		public InvestItem (LSharpBehavior behavior) : base (behavior)
		{
			bgSpr = mBehavior.GetSprite ("CardBg");
			buyBtn = mBehavior.GetBtn ("BuyBtn");
			buyLabel = mBehavior.GetLabel ("BuyLabel");
			getBtn = mBehavior.GetBtn ("GetBtn");
			getLabel = mBehavior.GetLabel ("GetLabel");
			getLabel.text = LanguageTool.GetText (LanguageActiveKeys.active_get);
			UIHelper.SetYellowBtnLabel (buyLabel);
			UIHelper.SetYellowBtnLabel (getLabel);

			UILabel mEveryday = mBehavior.GetLabel ("EveryDay");
			mEveryday.text = LanguageTool.GetText (LanguageActiveKeys.active_invest_every_day);

			nameLabel = mBehavior.GetLabel ("Name");
			dayLabel = mBehavior.GetLabel ("Day");
			day2Label = mBehavior.GetLabel ("Day_2");

			buyGiftNumLabel = mBehavior.GetLabel ("BuyGiftNum");
			everyDayNumLabel = mBehavior.GetLabel ("EveryDayNum");

			EventDelegate.Add (buyBtn.onClick, OnBuy);
			EventDelegate.Add (getBtn.onClick, OnGet);

			InvestManager.Instance.changeEvent += OnChange;

			UILabel buyGift = mBehavior.GetLabel ("BuyGift");
			buyGift.text = LanguageTool.GetText (LanguageActiveKeys.active_invest_buy_gift);

			UIHelper.SetYellowBtnLabel (getLabel);
		}

		public void Refresh (ShopConfig config)
		{
			shopConfig = config;
			totalDay = InvestManager.Instance.GetTotalDay (config.GoodType);

			bgSpr.spriteName = GlobalFormat.InvestCardFarmat (config.GoodType);
			nameLabel.text = GlobalFormat.InvestCardName (config.GoodType);
			// The button text is the localized buy word, then a space, then the price prefixed
			// with "$".
			buyLabel.text = LanguageTool.GetText (LanguageActiveKeys.active_buy) + " " + string.Format ("${0}", config.Price);
			buyGiftNumLabel.text = string.Format ("+{0}", config.Money);
			everyDayNumLabel.text = string.Format ("+{0}", config.MoneyGift);

			// There are three states: not owned shows only Buy, owned and not yet claimed today
			// shows only Get, and owned and already claimed shows neither.
			bool isNotContains = !InvestManager.Instance.Contains (config.GoodType);
			bool alreadyGet = InvestManager.Instance.HasGetToday (config.GoodType);

			buyBtn.gameObject.SetActive (isNotContains);
			getBtn.gameObject.SetActive (!isNotContains && !alreadyGet);

			// An unowned card shows its full length, taken from the server span if known,
			// otherwise from the configured default.
			if (isNotContains) {
				dayLabel.text = LanguageTool.GetText (LanguageActiveKeys.active_invest_validity);
				day2Label.text = string.Format (LanguageTool.GetText ("days"), totalDay);
			} else {
				// Remaining days: with a 30-day span and 4 days since the begin date, this gives
				// 30 - 4 = 26.
				int fewDay = totalDay - InvestManager.Instance.GetAfterFewDays (config.GoodType);
				dayLabel.text = LanguageTool.GetText (LanguageActiveKeys.active_invest_surplus);
				day2Label.text = string.Format (LanguageTool.GetText ("days"), fewDay);
			}
		}

		private void OnChange (int goodType)
		{
			// Every card receives every change, so the good type filters out changes meant for
			// other cards.
			if (shopConfig.GoodType == goodType) {
				Refresh (shopConfig);
			}
		}

		private void OnBuy ()
		{
			if (shopConfig != null && onBuy != null) {
				onBuy (shopConfig.GoodType);
			}
		}

		private void OnGet ()
		{
			if (shopConfig != null && onGet != null) {
				// GetSuccess is passed along so the reward effect plays once InvestManager reports
				// a successful claim.
				onGet (shopConfig, GetSuccess);
			}
		}

		private void GetSuccess (RewardInfo info)
		{
			TweenPanelController.Instance.Init (info, transform, null);
		}

		public override void OnDestroy ()
		{
			base.OnDestroy ();
			InvestManager.Instance.changeEvent -= OnChange;
		}
	}
}
