/*
 * Shows the login reward panel as one LoginWeekItem per login config of this panel's type, sorted
 * with unclaimed items first. Init builds the list once and subscribes to LoginManager.onRefrash,
 * which destroys and rebuilds the whole list; OnDestroy unsubscribes. Claim clicks on an item go
 * to LoginManager with the panel type and config id.
 */
using System;
using UnityEngine;

namespace Base
{
	public class LoginActivePanel : ActivePanel
	{
		public LoginActivePanel (LSharpBehavior behavior) : base (behavior)
		{
		}

		public override string Icon {
			get { return "emoji_30"; }
		}

		private UIScrollView sv;
		private UIGrid grid;

		private GameObject loginItem;
		private GameObject knapObj;
		private GameObject buildObj;

		protected override void Init ()
		{
			base.Init ();

			sv = mBehavior.GetScrollView ("Info_Panel_1_SV");
			grid = mBehavior.GetGrid ("Info_Panel_1_Grid");
			knapObj = mBehavior.GetCtrl ("Info_KnapItem");
			buildObj = mBehavior.GetCtrl ("Info_BuildingItem");
			loginItem = mBehavior.GetCtrl ("LoginWeekItem");

			GameObject go = null;
			LoginWeekItem loginWeekItem = null;
			int day = 0;

			foreach (var config in LoginManager.Instance.GetLoginConfig (PanelType)) {
				go = NGUITools.AddChild (grid.gameObject, loginItem);
				go.SetActive (true);
				loginWeekItem = go.GetLSharp<LoginWeekItem> ();
				loginWeekItem.Refresh (config, knapObj, buildObj);
				loginWeekItem.onGet = OnGet;
				loginWeekItem.onRepostion = Repostion;
				// The title shows the largest Day among the configs, so configs for days 1 to 7
				// give 7.
				day = Mathf.Max (day, config.Day);
			}

			grid.sorting = UIGrid.Sorting.Custom;
			grid.onCustomSort = CompareToLoginItem;

			LoginManager.Instance.onRefrash += OnRefresh;

			UILabel title = mBehavior.GetLabel ("Info_Panel_1_Title");
			title.text = LanguageTool.GetText (LanguageActiveKeys.active_login_seven, day);
		}

		private int CompareToLoginItem (Transform t1, Transform t2)
		{
			if (t1 == null || t2 == null)
				return 0;

			LoginWeekItem l1 = t1.gameObject.GetLSharp<LoginWeekItem> ();
			LoginWeekItem l2 = t2.gameObject.GetLSharp<LoginWeekItem> ();

			// bool.CompareTo puts false before true, so unclaimed items come first and each group
			// is ordered by Day; a claimed day 1 sorts after an unclaimed day 5.
			return l1.IsGet == l2.IsGet ? l1.Day.CompareTo (l2.Day) : l1.IsGet.CompareTo (l2.IsGet);
		}

		private void Repostion ()
		{
			grid.Reposition ();
			sv.ResetPosition ();
		}

		private void OnRefresh ()
		{
			BJDebug.LogWarning ("Login Refresh");

			// Old items are destroyed and recreated from the current configs, using the same steps
			// as Init.
			NGUITools.DestroyChildren (grid.transform);

			GameObject go = null;
			LoginWeekItem loginWeekItem = null;
			int day = 0;

			foreach (var config in LoginManager.Instance.GetLoginConfig (PanelType)) {
				go = NGUITools.AddChild (grid.gameObject, loginItem);
				go.SetActive (true);
				loginWeekItem = go.GetLSharp<LoginWeekItem> ();
				loginWeekItem.Refresh (config, knapObj, buildObj);
				loginWeekItem.onGet = OnGet;
				loginWeekItem.onRepostion = Repostion;
				day = Mathf.Max (day, config.Day);
			}

			grid.sorting = UIGrid.Sorting.Custom;
			grid.onCustomSort = CompareToLoginItem;

			UILabel title = mBehavior.GetLabel ("Info_Panel_1_Title");
			title.text = LanguageTool.GetText (LanguageActiveKeys.active_login_seven, day);

			// Unlike Init, this repositions at once; Init leaves the layout to Repostion when Open
			// succeeds.
			grid.Reposition ();
		}

		public override bool Open (int panelId)
		{
			bool result = base.Open (panelId);

			if (result) {
				// Only a successful open resets the grid layout and the scroll position.
				Repostion ();
			}

			return result;
		}

		private void OnGet (int configID)
		{
			LoginManager.Instance.GetRewardCommand (PanelType, configID);
		}

		public override void OnDestroy ()
		{
			base.OnDestroy ();

			LoginManager.Instance.onRefrash -= OnRefresh;
		}
	}
}
