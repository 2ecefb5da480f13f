/*
 * Keeps the player's invest card state, with key 2 holding the week gift and key 3 the month gift,
 * and exposes it to the panel and cards. The state is fetched from the server when player info
 * loads, when the day changes and after a purchase; each reply replaces both entries and stores
 * null for a missing or expired card. After a fetch or a claim it recomputes the tip flag,
 * broadcasts it only when it changes, and raises changeEvent for the affected good type. Instance
 * is set in the constructor and cleared by Manager_Clear, which also removes its listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
	public class InvestManager : LMonoBehaviour, IActiveTips
	{
		public static InvestManager Instance;

		public event System.Action<int> changeEvent;

		public bool Tips { get; private set; }

		private static int WEEK_OF_DAY;

		private static int MONTH_OF_DAY;

		private Dictionary<int, InvestData> investDataDic = new Dictionary<int, InvestData> ();

		public InvestManager (LSharpBehavior behavior) : base (behavior)
		{
			Instance = this;

			EventNotificationCenter.GetInstance ().AddListener ("Manager_Init", Init);
			EventNotificationCenter.GetInstance ().AddListener<JsonValue> ("fetch_player_info", LoadNetInfo);
			EventNotificationCenter.GetInstance ().AddListener ("across_day", OnAcrossDay);
			EventNotificationCenter.GetInstance ().AddListener ("Manager_Clear", Clear);
		}

		private void Init ()
		{
			ActivePlanManager.Instance.AddTips (this);

			// These configured lengths are the fallback GetTotalDay uses for cards the player
			// doesn't own.
			WEEK_OF_DAY = GameConfigValuesManager.Instance.GetIntValue ("WeekCard");
			MONTH_OF_DAY = GameConfigValuesManager.Instance.GetIntValue ("MonthCard");
		}

		private void LoadNetInfo (JsonValue json)
		{
			RequestCardInfo (Refresh);
		}

		private void OnAcrossDay ()
		{
			RequestCardInfo (Refresh);
		}

		/// <summary>
		/// A tip is due while any owned card still has an unclaimed reward today.
		/// </summary>
		private bool IsTip ()
		{
			if (investDataDic == null) {
				return false;
			}

			if (investDataDic.ContainsKey (2)) {
				InvestData data = investDataDic [2];

				if (data != null && !data.TodayFinish) {
					return true;
				}
			}

			if (investDataDic.ContainsKey (3)) {
				InvestData data = investDataDic [3];

				if (data != null && !data.TodayFinish) {
					return true;
				}
			}

			return false;
		}

		public void Refresh ()
		{
			bool isTip = IsTip ();
			// The broadcast happens only on a change, so repeated refreshes with the same state
			// stay silent.
			if (Tips != isTip) {
				Tips = isTip;
				EventNotificationCenter.GetInstance ().Broadcast ("active_tip_notify", (int)ActivePlanType.Invest, Tips);
			}
		}

		public InvestData GetInfo (int goodsType)
		{
			return investDataDic [goodsType];
		}

		public bool Contains (int goodType)
		{
			// Keys can hold null after a reply, so the key alone doesn't mean the card is owned.
			return investDataDic.ContainsKey (goodType) && investDataDic [goodType] != null;
		}

		public int GetAfterFewDays (int goodType)
		{
			int day = 0;

			if (Contains (goodType)) {
				DateTime nowDateTime = Timer.ConvertIntDateTime (GameManager.GetInstance ().GetCurrentTime ());
				DateTime beginDateTime = Timer.ConvertIntDateTime (investDataDic [goodType].Begin);
				// Counts whole days from midnight of the begin date: a begin on day 10 at 15:00
				// and a current time of day 12 at 09:00 give 2 days 9 hours, truncated to 2.
				day = (int)(nowDateTime.Subtract (new DateTime (beginDateTime.Year, beginDateTime.Month, beginDateTime.Day)).TotalDays);
			}

			return day;
		}

		public bool HasGetToday (int goodType)
		{
			bool todayFinish = false;

			if (Contains (goodType)) {
				todayFinish = investDataDic [goodType].TodayFinish;
			}

			return todayFinish;
		}

		public void BuySuccess (int goodType)
		{
			RequestCardInfo (delegate {
				Refresh ();

				if (changeEvent != null) {
					changeEvent (goodType);
				}
			});
		}

		public void RequestCardInfo (SystemDelegate.VoidDelegate onComplete)
		{
			SocketNetCommand command = new SocketNetCommand ((short)(21802), delegate(JsonValue json) {
				RequestCardInfoSuccess (json, onComplete);
			}, null);
			command.SetIsBlock (false);
			SocketManager.GetInstance ().Send (command);
		}

		private void RequestCardInfoSuccess (JsonValue json, SystemDelegate.VoidDelegate onComplete)
		{
			BJDebug.LogCG (this, JsonUtility.ToString (json));

			JsonValue weekJsonValue = json.Get ("weekGift");
			InvestData weekInvestData = null;

			if (!weekJsonValue.IsNull ()) {
				weekInvestData = new InvestData (weekJsonValue);

				// An expired card is treated as not owned.
				if (weekInvestData.End < GameManager.GetInstance ().GetCurrentTime ()) {
					weekInvestData = null;
				}
			}

			JsonValue monthJsonValue = json.Get ("monthGift");
			InvestData monthInvestData = null;

			if (!monthJsonValue.IsNull ()) {
				monthInvestData = new InvestData (monthJsonValue);

				if (monthInvestData.End < GameManager.GetInstance ().GetCurrentTime ()) {
					monthInvestData = null;
				}
			}

			// Both keys are always written, so a card that is absent from the reply is cleared
			// locally.
			investDataDic [2] = weekInvestData;
			investDataDic [3] = monthInvestData;

			if (onComplete != null)
				onComplete ();
		}

		public void GetRewardCommand (ShopConfig shopConfig, System.Action<RewardInfo> onSuccess)
		{
			InvestData data = investDataDic [shopConfig.GoodType];

			GiftManager.Instance.GetRewardCommand (data.GiftId, data.Reward, (JsonValue json) => {
				BJDebug.LogCG (this, JsonUtility.ToString (json));
				RewardManager.Instance.ProcessCurrency (json, (Transform)null, (string)null);
				// The claim is marked locally instead of re-fetching, so the tip and the cards
				// update at once.
				data.TodayFinish = true;

				Refresh ();

				if (changeEvent != null) {
					changeEvent (shopConfig.GoodType);
				}

				if (onSuccess != null) {
					onSuccess (RuleInfo<RewardInfo>.Create (json));
				}
			});
		}

		public int GetTotalDay (int goodsType)
		{
			if (Contains (goodsType)) {
				InvestData data = investDataDic [goodsType];
				// The span in whole days, treating the times as seconds: 604800 / 86400 = 7.
				return (int)((data.End - data.Begin) / 86400L);
			}

			if (goodsType == 2) {
				return WEEK_OF_DAY;
			} else {
				return MONTH_OF_DAY;
			}
		}

		private void Clear ()
		{
			Instance = null;

			EventNotificationCenter.GetInstance ().RemoveListener ("Manager_Init", Init);
			EventNotificationCenter.GetInstance ().RemoveListener<JsonValue> ("fetch_player_info", LoadNetInfo);
			EventNotificationCenter.GetInstance ().RemoveListener ("across_day", OnAcrossDay);
			EventNotificationCenter.GetInstance ().RemoveListener ("Manager_Clear", Clear);
		}
	}
}
