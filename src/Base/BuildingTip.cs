/*
 * Small tips that float over buildings, with one subclass per building kind. Each subclass decides
 * in Show whether to appear and what to draw from its building's data. Init must run before Show,
 * because every Show reads the stored building. Hide(state) sets the active flag to state, so
 * Hide(true) shows the tip. Some tips subscribe to global events and unsubscribe in OnDestroy.
 */
using System;
using UnityEngine;
using BJFramework;
using BJDebug=BJFramework.BJDebug;
namespace Base
{
	public abstract class BuildingTip : LMonoBehaviour
	{
		protected Building build;
		private FollowTarget follow;
		public BuildingTip (LSharpBehavior behavior) : base (behavior)
		{
			follow =  gameObject.transform.parent.GetComponent<FollowTarget> ();
		}
		public void Init (Building b)
		{
			build = b;
		}
		public abstract void Show();
		public virtual void Hide (bool state)
		{
			gameObject.SetActive (state);
		}
		/// <summary>
		/// A tap on the tip acts as a tap on the building.
		/// </summary>
		protected void OnBuildTap ()
		{
			build.touchItem.OnTaped (null);
		}
		/// <summary>
		/// Instantiates a prefab from Resources, parents it under parent and zeroes its local
		/// position.
		/// </summary>
		public static GameObject Create3DTip (Transform parent, string path)
		{
			GameObject go = GameObject.Instantiate (Resources.Load (path) as GameObject);
			go.transform.parent = parent;
			go.transform.localPosition = Vector3.zero;
			return go;
		}
	}

	public class ActiveBuildTip : BuildingTip
	{
		public ActiveBuildTip (LSharpBehavior behavior) : base (behavior)
		{
			EventNotificationCenter.GetInstance().AddListener<int,bool> ("active_tip_notify", OnNotify);
		}
		/// <summary>
		/// Visible exactly when ActivePlanManager reports a tip. It is re-run on every
		/// active_tip_notify, and that event's arguments are ignored.
		/// </summary>
		public override void Show ()
		{
			Hide (ActivePlanManager.Instance.IsTip ());
		}
		private void OnNotify (int type,bool state)
		{
			Show ();
		}
		public override void OnDestroy ()
		{
			base.OnDestroy ();
			EventNotificationCenter.GetInstance().RemoveListener<int,bool> ("active_tip_notify", OnNotify);
		}
	}

	public class ConstrCentreBuildTip : BuildingTip
	{
		private UILabel label;
		private int talkWorkCount;
		private int talkCount;
		private bool first = true;
		public ConstrCentreBuildTip (LSharpBehavior behavior) : base (behavior)
		{
			talkWorkCount = Mathf.Max (1, GameConfigValuesManager.Instance.GetIntValue ("ConstrCentreWorkTalkCount"));		
			talkCount = Mathf.Max (1, GameConfigValuesManager.Instance.GetIntValue ("ConstrCentreTalkCount"));	
			label = mBehavior.GetLabel ("ConstrCentreLabel");
			UIHelper.SetBrownLabel (label);
		}
		public override void Show ()
		{
			// The first Show only hides the tip. Later calls pick a work line when CheckStatus is
			// true and an idle line otherwise.
			if(first) {
				first = false;
				build.ShowTip (false);
				return;
			}
			ConstrCentreBuildingData data = (ConstrCentreBuildingData)build.data;
			string text = string.Empty;
			int num = 0;
			if(data.CheckStatus()) {
				num = UnityEngine.Random.Range (0,talkWorkCount);
				text = GlobalFormat.ConstrCentreWorkTalk (num);
			}
			else {
				num = UnityEngine.Random.Range (0,talkCount);
				text = GlobalFormat.ConstrCentreIdleTalk (num);	
			}
			label.text = JsonUtility.UnEscapeJavascriptString (text);
		}
	}

	public class ExchangeBuildTip : BuildingTip
	{
		private UIHitData hitData;
		public ExchangeBuildTip (LSharpBehavior behavior) : base (behavior)
		{
		}
		public override void Show ()
		{
			ExchangeBuildingData data = (ExchangeBuildingData)build.data;
			// In visit mode the tip shows only after a purchase and when no guide is running. At
			// home it shows when there is something to collect, and that state is broadcast as a
			// ui_hit_event using a hit record built once and reused.
			if (GlobalConfig.isVisitModel)
				Hide (data.IsBuy () && !GuideController.Instance.IsGuiding ());
			else {
				if (hitData == null)
					hitData = new UIHitData (UIHitType.Exchange, build.config.Id, build.gameObject, ()=> build.OnTap (null));
				bool state = data.IsCollect ();
				Hide (state);
				EventNotificationCenter.GetInstance ().Broadcast ("ui_hit_event", hitData, state);
			}
		}
	}

	public class FestivalBuildTip : BuildingTip
	{
		private GameObject resObj;
		private UISprite res;
		private UILabel timeLabel;

		private FestivalBuildingData festivalData;
		private bool first;
		public FestivalBuildTip (LSharpBehavior behavior) : base (behavior)
		{
			resObj = behavior.GetCtrl ("MidPanel_Res");
			resObj.SetActive (false);
			res = behavior.GetSprite ("MidPanel_Res_Spr");
			timeLabel = behavior.GetLabel ("Time");
		}
		public override void Show ()
		{
			festivalData = (FestivalBuildingData)build.data;
			resObj.SetActive (festivalData.CollectEnable);
			timeLabel.gameObject.SetActive (false);
			if (festivalData.CollectEnable) {
				res.spriteName = GlobalFormat.KnapsackItemFormat (build.config.FestivalRewardInfo.GetItems()[0].GetItemType());
				EventDelegate.Set (resObj.GetComponent<UIButton> ().onClick, OnBuildTap);
			} else if (first) {
				festivalData.onTick = ()=> build.ShowTip (true);
				timeLabel.text = Timer.GetFormatTime (festivalData.CountDown, true);
				timeLabel.gameObject.SetActive (true);
			}
			first = true;
		}
		public override void Hide (bool state)
		{
			base.Hide (state);
			// Hiding removes the onTick hook that Show set.
			if (!state)
				festivalData.onTick = null;
		}
	}

	public class ProductionBuildTip : BuildingTip
	{
		private UIResTable resTable;
		private GameObject resObj;
		public ProductionBuildTip (LSharpBehavior behavior) : base (behavior)
		{
			resObj = behavior.GetCtrl ("MidPanel_Res");
			resObj.SetActive (false);
			resTable = new UIResTable (behavior.GetCtrl("ResTable").transform);
		}
		public override void Show ()
		{
			ProductionBuildingData data = (ProductionBuildingData)build.data;
			Hide (data.CollectQueue.Count > 0);
			GameObject go;
			int curNum = 0;
			foreach (ProductionBuildingData.ProduceCell cell in data.CollectQueue) {
				if (cell.showObj == null && curNum < 6) {
					go = NGUITools.AddChild (resTable.transform.gameObject,resObj);
					go.SetActive (true);
					go.GetLSharp<ResFlyItem>().Refresh (cell.resID);
					// Storing the icon on the cell stops later Show calls from adding a second
					// one.
					cell.showObj = go;
					UIEventListener.Get (go).AddClick (OnBuildTap);
				}
				curNum++;
			}
			resTable.Reposition ();
		}
	}

	public class RecoverBuildTip : BuildingTip
	{
		private UISprite icon;
		private UILabel numLabel;
		private TweenScale tScale;
		public RecoverBuildTip (LSharpBehavior behavior) : base (behavior)
		{
			icon = mBehavior.GetSprite ("Icon");
			numLabel = mBehavior.GetLabel ("NumLabel");
			tScale = mBehavior.GetComponentInChildren<TweenScale> ();
			gameObject.SetActive (false);
		}
		public override void Show ()
		{
			// Stays hidden unless the manager is set and the building is Idle. The icon and the
			// number come from the first item of the recovery cost.
			if (RecoverManager.Instance.IsNull || ((RecoverBuildingData)build.data).status != RecoverBuildingStatus.Idle)
				return;
			gameObject.SetActive (true);
			KnapsackItem item = RecoverManager.Instance.Cost.GetItems()[0];
			icon.spriteName = GlobalFormat.KnapsackItemFormat (item.GetItemType ());
			numLabel.text = item.GetNum ().ToString ();
			tScale.PlayForward ();
		}
		public override void Hide (bool state)
		{
			// Ignores state and always hides.
			gameObject.SetActive (false);
		}
	}

	public class TaskBuildTip : BuildingTip
	{
		private bool isAddListener = false;
		public TaskBuildTip (LSharpBehavior behavior) : base (behavior)
		{
		}
		public override void Show ()
		{
			// Visible at home when tasks are pending and the open level is reached. While the
			// level is too low, the tip listens for level-ups so it can check again, and it drops
			// the listener once the level is met.
			bool checkLevel = PlayerLevelManager.Instance.currentLevel >= build.config.OpenLevel;
			gameObject.SetActive (!GlobalConfig.isVisitModel && GameTaskManager.Instance.CheckNotify () > 0 && checkLevel);
			if(isAddListener && checkLevel)
				RemoveListener ();
			else if (!isAddListener && !checkLevel)
				AddListener ();
		}
		private void OnLevelUp (int pre, int cur)
		{
			Show ();
		}
		private void AddListener ()
		{
			isAddListener = true;
			EventNotificationCenter.GetInstance ().AddListener<int,int> ("player_level_up", OnLevelUp);
		}
		private void RemoveListener ()
		{
			isAddListener = false;
			EventNotificationCenter.GetInstance ().RemoveListener<int,int> ("player_level_up", OnLevelUp);
		}
		public override void OnDestroy ()
		{
			base.OnDestroy ();
			if(isAddListener)
				RemoveListener();
		}
	}

	public class TreeBuildTip : BuildingTip
	{
		private GameObject helpObj;
		private GameObject headObj;
		private PlayerIconController iconCtrl;
		private UILabel nameLabel;
		public TreeBuildTip (LSharpBehavior behavior) : base (behavior)
		{
			helpObj = mBehavior.GetCtrl ("Help");
			headObj = mBehavior.GetCtrl ("Head");
			iconCtrl = mBehavior.GetCtrl ("IconPrefab").GetLSharp<PlayerIconController> ();
			nameLabel = mBehavior.GetLabel ("Name");
		}
		public override void Show ()
		{
			// The head, with the player's icon and name, shows only in WaitLive. The help marker
			// shows only in FeignDeath when IsHelp is set. The local variable build holds the tree
			// data and hides the field of the same name.
			TreeBuildingData build = (TreeBuildingData)this.build.data;
			headObj.SetActive (false);
			if(build.Current == TreesState.WaitLive) {
				headObj.SetActive (true);
				iconCtrl.Set (build.playerInfo.GpId,build.playerInfo.Icon);
				nameLabel.text = build.playerInfo.Name;
			}
			bool active = build.Current == TreesState.FeignDeath && build.IsHelp;
			helpObj.SetActive (active);
		}
	}
	
}
