/*
 * Drives one row of a login-day reward list. Each row shows the required day, the reward icons,
 * and either a claim button, a days-remaining label or a finished mark. The public Refresh
 * rebuilds the icons from two template objects; the private Refresh works out the claim state from
 * LoginManager. LoginManager's claim and next-day events re-run that state refresh for the
 * matching row and call onRepostion so the owner can re-lay out the list. Clicking claim passes
 * the config ID to onGet.
 */
using System;
using UnityEngine;
using Basic;

namespace Base
{
	public class LoginWeekItem : LMonoBehaviour
	{
		public SystemDelegate.IntDelegate onGet;
		public Action onRepostion;

		private UILabel 				infoLabel;
		private UIGrid 				resGrid;
		private UIButton 			getBtn;
		private UISprite				finishSpr;
		private UILabel				dayLabel;

		private LoginConfig			loginConfig;

		public LoginWeekItem(LSharpBehavior behavior) : base(behavior)
		{
			infoLabel		= behavior.GetLabel("LoginLabel");
			getBtn			= behavior.GetBtn("LoginGetBtn");
			finishSpr		= behavior.GetSprite("LoginGetFinish");
			resGrid		= behavior.GetGrid("LoginGrid");
			dayLabel		= behavior.GetLabel("TimeLabel");

			UIHelper.SetDarkGreenLabel(dayLabel);
			
			UILabel tempLabel = behavior.GetLabel("LoginGetLabel");
			tempLabel.text = LanguageTool.GetText(LanguageActiveKeys.active_get);
			UIHelper.SetYellowBtnLabel(tempLabel);

			EventDelegate.Set(getBtn.onClick, OnGetClick);
			// Subscribes to the manager singleton here; OnDestroy removes both handlers, so the
			// row keeps receiving events until it is destroyed.
			LoginManager.Instance.changeGetEvent += ChangeGetEvent;
			LoginManager.Instance.onNextTime += OnNextTime;
		}

		public bool IsGet
		{
			get; 
			private set;
		}

		public int Day
		{
			get { return loginConfig.Day; }
		}

		public void Refresh(LoginConfig config, GameObject knapObj, GameObject buildObj)
		{
			Refresh(config);

			// Old icons are destroyed first, so repeated refreshes don't pile up children in the
			// grid.
			NGUITools.DestroyChildren(resGrid.transform);
		
			GameObject temp = null;
			foreach(KnapsackItem knapItem in config.Reward.GetItems())
			{
				temp = NGUITools.AddChild(resGrid.gameObject, knapObj);
				temp.SetActive(true);
				temp.GetLSharp<KnapsackItemController>().Refresh(knapItem, true);
			}
			foreach(KnapsackItem buildItem in config.Reward.GetBuildItems())
			{
				temp = NGUITools.AddChild(resGrid.gameObject, buildObj);
				temp.SetActive(true);
				temp.GetLSharp<BuildingItemController>().Refresh(buildItem);
			}
			resGrid.Reposition();
		}

		void Refresh(LoginConfig config)
		{
			loginConfig = config;

			infoLabel.text 			= LanguageTool.GetText(LanguageActiveKeys.active_login_total_day, config.Day);
			UIHelper.SetDarkGreenLabel(infoLabel);

			IsGet				= LoginManager.Instance.ContainsGet(config.ActiveID, config.ID);

			int day = LoginManager.Instance.GetDayByActive(config.ActiveID);

			// A row is claimable only when the activity's day count has reached the config's day
			// and the reward is unclaimed; e.g. day 3 against config day 5 hides the button and
			// shows the label with 2.
			bool isEnabled	= day >= config.Day && !IsGet;
			getBtn.gameObject.SetActive(isEnabled);
			getBtn.enabled	= isEnabled;

			finishSpr.enabled	= IsGet;
			dayLabel.enabled		= day < config.Day && !IsGet;

			// The text is always set but only visible while the day isn't reached; once it is
			// reached, the difference would be zero or negative.
			dayLabel.text = LanguageTool.GetText(LanguageActiveKeys.active_day_still, config.Day - day);
		}

		void ChangeGetEvent(int activeID, int configID)
		{
			// Every row receives each event, so each row keeps only the event matching its own
			// activity and config ID.
			if(loginConfig.ActiveID == activeID && loginConfig.ID == configID)
			{
				Refresh(loginConfig);
				// After a claim, the reward animation starts from this row, with a callback that
				// calls onRepostion.
				TweenPanelController.Instance.Init(loginConfig.Reward, transform, delegate() {
					if(onRepostion != null)
					{
						onRepostion();
					}
				});
			}
		}

		void OnNextTime(int activeID)
		{
			if(loginConfig.ActiveID == activeID)
			{
				Refresh(loginConfig);
				if(onRepostion != null)
				{
					onRepostion();
				}
			}
		}

		void OnGetClick()
		{
			if(onGet != null && loginConfig != null)
			{
				onGet(loginConfig.ID);
				// Only the button component is disabled, which blocks repeat clicks until a claim
				// event refreshes the row.
				getBtn.enabled = false;
			}
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			onRepostion = null;
			LoginManager.Instance.changeGetEvent -= ChangeGetEvent;
			LoginManager.Instance.onNextTime -= OnNextTime;
		}
	}
}
