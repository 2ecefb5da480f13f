/*
 * Runs a claw-machine prize panel. It fetches the conch count and a hot-prize list, shows the hot
 * items, and sweeps a claw left and right. Paying conches sends a claw request; on success the
 * reward is applied and the claw drops, lifts the prize, and carries it to the put point. A drop
 * sprite then travels through the dropVe3 field to the export point before the reward fly-out, and
 * the claw returns to restart the sweep. All claw motion goes through HOTweenToClaw, which keeps a
 * single tweener on followTrans; claim availability is broadcast as active_tip_notify.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Holoville.HOTween;
using Basic;

namespace Base
{
	/// <summary>
	/// 抓玩具活动面板
	/// </summary>
	public class PrizeClawActivePanel : ActivePanel
	{
		/// <summary>
		/// HOTweenToClaw sets SpeedBased, so this value is read as units per second, not as a
		/// duration.
		/// </summary>
		const 					int MOVE_SPEED					= 150;

		
		int							costDiamond;
		int							costConch;

		List<int>					resHotList							= new List<int>();
		List<int>					buildHotList							= new List<int>();
		UIGrid						hotGrid;
		GameObject					knapObj;
		GameObject					buildObj;
		UITable						table;
		UILabel						conchLabel;
		/// <summary>
		/// -1 means the count hasn't loaded yet, which keeps delay true until the first fetch
		/// succeeds.
		/// </summary>
		int							conchCount							= -1;

		KnapsackItem				knapItem;
		KnapsackItem				buildItem;
		Vector3					leftVe3;
		Vector3					rightVe3;
		Vector3					putVe3;
		Vector3					exportVe3;
		/// <summary>
		/// Tweened by name in OnPut; DropUpdatePos copies it onto the visible drop objects at each
		/// step.
		/// </summary>
		public Vector3				dropVe3;
		public Transform			followTrans;

		UIButton						btn;
		UISprite						goodSpr;
		UISprite						buildSpr;
		UISprite						dropSpr;
		KnapsackItemController		outKnapCtrl;
		BuildingItemController			outBuildCtrl;
		Tweener						tweener;
		/// <summary>
		/// Ensures ShowClaw starts only one grab per sweep; OnStart clears it.
		/// </summary>
		bool							clawing;
		/// <summary>
		/// Checked after the two-second wait in WaitTween so the fly-out runs at most once; OnStart
		/// clears it.
		/// </summary>
		bool							isTween;

		public PrizeClawActivePanel(LSharpBehavior behavior) : base(behavior)
		{
			costDiamond			= GameConfigValuesManager.Instance.GetIntValue("CostAddShell");
			costConch				= GameConfigValuesManager.Instance.GetIntValue("RaffleCostShell");

			// A non-blocking fetch at construction, so the tip broadcast and the delay state can
			// be ready before the panel is opened.
			GetConchCommand(false, GetSuccess);
		}

		public override string Icon
		{
			get { return "emoji_12"; }
		}

		protected override bool delay
		{
			// Opening is deferred while the count is unloaded or the hot list is empty; Prepare
			// then refetches and reopens.
			get { return conchCount < 0 || resHotList.Count + buildHotList.Count <= 0; }
		}

		protected override void Init()
		{
			base.Init();
			followTrans = mBehavior.GetCtrl("Info_Panel_3_Follow").transform;
			leftVe3 		= mBehavior.GetCtrl("Info_Panel_3_Follow_L").transform.localPosition;
			rightVe3 		= mBehavior.GetCtrl("Info_Panel_3_Follow_R").transform.localPosition;
			putVe3 		= mBehavior.GetCtrl("Info_Panel_3_Follow_Put").transform.localPosition;
			// The export point is kept in world space, unlike the three local points, because
			// dropVe3 is tweened in world positions.
			exportVe3		= mBehavior.GetCtrl("Info_Panel_3_Follow_Export").transform.position;

			table			= mBehavior.GetTabel("Info_Panel_3_Table");
			conchLabel 	= mBehavior.GetLabel("Info_Panel_3_NumLabel");

			RefreshConch();

			goodSpr 		= mBehavior.GetSprite("Info_Panel_3_GoodSpr");
			buildSpr 		= mBehavior.GetSprite("Info_Panel_3_BuildSpr");
			dropSpr		= mBehavior.GetSprite("DropSpr");

			dropSpr.enabled = goodSpr.enabled = buildSpr.enabled = false;

			outKnapCtrl 	= mBehavior.GetCtrl("Info_Panel_3_OutKnap").GetLSharp<KnapsackItemController>();
			outKnapCtrl.gameObject.SetActive(false);

			outBuildCtrl 	= mBehavior.GetCtrl("Info_Panel_3_OutBuild").GetLSharp<BuildingItemController>();
			outBuildCtrl.gameObject.SetActive(false);

			btn				= mBehavior.GetBtn("Info_Panel_3_Btn");
			hotGrid 		= mBehavior.GetGrid("Info_Panel_3_Grid");
			knapObj 		= mBehavior.GetCtrl("Info_Panel_3_KnapItem");
			buildObj 		= mBehavior.GetCtrl("Info_Panel_3_BuildingItem");

			GameObject temp = null;
			// Hot entries are shown as quantity-1 items, with resources first and then buildings.
			for(int i = 0, imax = resHotList.Count; i < imax; i++)
			{
				temp = NGUITools.AddChild(hotGrid.gameObject, knapObj);
				temp.SetActive(true);
				KnapsackItemController kController = temp.GetLSharp<KnapsackItemController>();
				kController.SetDetailType(ItemDetailController.ItemDetailType.Warehouse);
				kController.Refresh(KnapsackItem.Create(resHotList[i], 1), false);
			}

			for(int i = 0, imax = buildHotList.Count; i < imax; i++)
			{
				temp = NGUITools.AddChild(hotGrid.gameObject, buildObj);
				temp.SetActive(true);
				BuildingItemController bController = temp.GetLSharp<BuildingItemController>();
				bController.Refresh(KnapsackItem.Create(buildHotList[i], 1));
			}

			mBehavior.GetLabel("Info_Panel_3_HotLabel").text 		= LanguageTool.GetText(LanguageActiveKeys.active_claw_hot);
			mBehavior.GetLabel("Info_Panel_3_BannerLabel").text 	= LanguageTool.GetText(LanguageActiveKeys.active_claw_title, costDiamond, 1);
			mBehavior.GetLabel("Info_Panel_3_TotalLabel").text 	= LanguageTool.GetText(LanguageActiveKeys.active_claw_conch_num);

			GameObject spr = mBehavior.GetCtrl("Info_Panel_3_CostResSpr");
			UIEventListener.Get(spr).onPress 	+= OnIconPress;
			UIEventListener.Get(spr).onDragOver 	+= delegate(GameObject g) { OnIconPress(g, false); };

			EventDelegate.Add(btn.onClick, ClawCommand);
		}

		public override bool Open(int panelId)
		{
			bool result = base.Open(panelId);
			if(result)
			{
				// Reopening mid-animation kills the claw tween and hides every prize visual before
				// the sweep restarts.
				if(tweener != null)
				{
					HOTween.Kill(tweener);
					dropSpr.enabled = goodSpr.enabled = buildSpr.enabled = false;
					outKnapCtrl.gameObject.SetActive(false);
					outBuildCtrl.gameObject.SetActive(false);
				}
				OnStart();
			}
			return result;
		}

		protected override void Prepare()
		{
			base.Prepare();
			// A blocking refetch; GetSuccessOpen reopens the panel once delay is false.
			GetConchCommand(true, GetSuccessOpen);
		}

		void GetConchCommand(bool isBolck, SystemDelegate.NetDelegate onSuccess)
		{
			SocketNetCommand socketNet = new SocketNetCommand(21963, onSuccess, GetFail);
			socketNet.SetIsBlock(isBolck);
			SocketManager.GetInstance().Send(socketNet);
		}

		void GetSuccessOpen(JsonValue json)
		{
			GetSuccess(json);
			if(!delay)
			{
				Open(activeId);
			}
		}

		void GetSuccess(JsonValue json)
		{
			conchCount = json.Get("num").GetInt();
			JsonValue jsonValue = json.Get("hotList");
			// Each hot entry is sorted into the building or resource list by IsBuilding, and the
			// value from GetTrueType is stored.
			for(int i = 0, imax = jsonValue.GetLength(); i < imax; i++)
			{
				int trueType = jsonValue.Get(i).GetInt();
				if(KnapsackManager.IsBuilding(trueType))
				{
					buildHotList.Add(KnapsackManager.GetTrueType(trueType));
				}
				else
				{
					resHotList.Add(KnapsackManager.GetTrueType(trueType));
				}
			}
			Notify();
		}

		void Notify()
		{
			// Broadcasts whether the current count covers the cost of one claw.
			EventNotificationCenter.GetInstance().Broadcast<int, bool>("active_tip_notify", 3, conchCount >= costConch);
		}

		void GetFail(JsonValue json)
		{
			WeakTipController.Create(json.Get("sc").GetString());
		}

		void ClawCommand()
		{
			// The count is checked locally before sending; the button stays disabled until
			// ClawFail or the next OnStart re-enables it.
			if(conchCount >= costConch)
			{
				if(tweener != null)
				{
					// Stopping the sweep freezes the claw where it was, and ShowClaw later drops
					// from that position.
					HOTween.Kill(tweener);
				}

				btn.isEnabled								= false;

				SocketNetCommand socketNet 			= new SocketNetCommand(21965, ClawSuccess, ClawFail);
				SocketManager.GetInstance().Send(socketNet);
			}
			else
			{
				WeakTipController.Create(LanguageTool.GetText(LanguageActiveKeys.active_claw_conch_not_enough));
			}
			
		}

		void ClawSuccess(JsonValue json)
		{
			RewardInfo 					rewardInfo			= null;
			// A rewardInfo key means an item prize built from the whole response; otherwise the
			// prize is a building read from updateInfo. Only the first entry of either is
			// animated.
			if(json.HasKey("rewardInfo"))
			{
				rewardInfo 						= RuleInfo<RewardInfo>.Create(json);
				knapItem							= rewardInfo.GetItems()[0];
			}
			else
			{
				rewardInfo						= new RewardInfo();
				rewardInfo.InitBuildInfo(json.Get("updateInfo"));
				buildItem							= rewardInfo.GetBuildItems()[0];
			}

			RewardManager.Instance.ProcessCurrency(rewardInfo);

			ShowClaw();

			// The count is decreased locally by the cost instead of being read again from the
			// response.
			conchCount								-= costConch;
			RefreshConch();

			Notify();
		}

		void ClawFail(JsonValue json)
		{
			btn.isEnabled							= true;
			// Open resets the claw through OnStart, so a failed request brings back the sweep.
			Open(activeId);
		}

		void OnStart()
		{ 
			clawing						= false;
			isTween						= false;
			btn.isEnabled					= true;

			knapItem						= null;
			buildItem						= null;

			followTrans.localPosition		= leftVe3;
			TweenParms tParms = new TweenParms().Prop("localPosition", rightVe3);
			// Loops(-1) with Yoyo repeats the left-right sweep until the tween is killed.
			tParms.Loops(-1, LoopType.Yoyo);
			HOTweenToClaw(tParms);
		}

		void ShowClaw()
		{
			if(!clawing)
			{
				clawing				= true;
				btn.isEnabled			= false;
				Vector3 pos			= followTrans.transform.localPosition;
				// Drops 100 units; two YoyoInverse loops make it return, and OnStep runs after
				// each loop.
				TweenParms tParms = new TweenParms().Prop("localPosition", new Vector3(pos.x, pos.y - 100, 0)).Loops(2, LoopType.YoyoInverse);
				tParms.OnStepComplete(OnStep);
				HOTweenToClaw(tParms);
			}
		}

		void OnStep()
		{
			// After the first loop the claw is at the bottom, so the prize sprite appears; after
			// the second it has risen and heads to putVe3.
			if(tweener.completedLoops == 1)
			{
				if(knapItem != null)
				{
					goodSpr.enabled 		= true;
					goodSpr.spriteName 	= GlobalFormat.KnapsackItemFormat(knapItem.GetItemType());
				}
				else if(buildItem != null)
				{
					buildSpr.enabled 		= true;
					buildSpr.spriteName 	= buildItem.GetItemType().ToString();
					UIHelper.AdaptiveSprite(buildSpr, 80, 80);
				}
			}
			else
			{
				OnBack();
			}
		}

		void OnBack()
		{
			TweenParms tParms = new TweenParms().Prop("localPosition", putVe3);
			tParms.OnComplete(OnPut);
			HOTweenToClaw(tParms);
		}

		void OnPut()
		{
			goodSpr.enabled 		= buildSpr.enabled 	= false;
			dropSpr.enabled						= true;
			if(knapItem != null)
			{
				dropSpr.atlas					= goodSpr.atlas;
				dropSpr.spriteName			= goodSpr.spriteName;

				outKnapCtrl.gameObject.SetActive(true);
				outKnapCtrl.Refresh(knapItem, false);
			}
			else if(buildItem != null)
			{
				dropSpr.atlas					= buildSpr.atlas;
				dropSpr.spriteName			= buildSpr.spriteName;

				outBuildCtrl.gameObject.SetActive(true);
				UIHelper.AdaptiveSprite(outBuildCtrl.iconSpr, 80, 80);
				outBuildCtrl.Refresh(buildItem);
			}
			UIHelper.AdaptiveSprite(dropSpr, 80, 80);
			// The drop starts at the grabbed sprite's world position and moves to exportVe3 over 2
			// seconds, since this tween isn't speed-based.
			dropVe3								= goodSpr.transform.position;
			DropUpdatePos();
			TweenParms tParms = new TweenParms().Prop("dropVe3", exportVe3).OnUpdate(DropUpdatePos);
			tParms.OnComplete(PutComplete);
			HOTween.To(this, 2, tParms);
		}

		void DropUpdatePos()
		{
			// The drop sprite and both output controls follow the same point, whichever one is
			// active.
			Transform tTransform				= outKnapCtrl.transform;
			Vector3 tVe3							= dropVe3;
			dropSpr.transform.position			= tVe3;
			tTransform.position					= outBuildCtrl.transform.position			=
			tVe3;
		}

		void PutComplete()
		{
			outKnapCtrl.ShowEffect(true);
			StartCoroutine(WaitTween());
		}

		IEnumerator WaitTween()
		{
			// Sends the claw back to leftVe3; on arrival OnReset restarts the sweep.
			TweenParms tParms = new TweenParms().Prop("localPosition", leftVe3);
			tParms.OnComplete(OnReset);
			HOTweenToClaw(tParms);

			// The prize types are captured before waiting because OnStart clears knapItem and
			// buildItem when the claw returns, which can happen within the two seconds.
			int knapType = knapItem != null ? knapItem.GetItemType() : 0;
			int buildType = buildItem != null ? buildItem.GetItemType() : 0;

			yield return new WaitForSeconds(2);
			if(!isTween)
			{
				isTween = true;
				if(knapType > 0)
				{
					outKnapCtrl.gameObject.SetActive(false);
					outKnapCtrl.ShowEffect(false);

					TweenPanelController.Instance.Init(RuleInfo<RewardInfo>.Create(KnapsackItem.Create(knapType, 1)), outKnapCtrl.transform);

				}
				else if(buildType > 0)
				{
					outBuildCtrl.gameObject.SetActive(false);
					HudItemController.Instance.CreateCollectBack(buildType, outBuildCtrl.transform.position);
				}
			}
		}

		void OnReset()
		{
			OnStart();
		}

		void HOTweenToClaw(TweenParms parms)
		{
			// Starting any claw tween kills the previous one, including the endless sweep.
			if(tweener != null)
			{
				HOTween.Kill(tweener);
			}

			parms.SpeedBased(true);
			tweener = HOTween.To(followTrans, MOVE_SPEED, parms);
			tweener.Play();
		}

		void RefreshConch()
		{
			// Shows have/need, e.g. 7/5 in the enough style or 3/5 with a red outline.
			conchLabel.text 		= string.Format("{0}/{1}", conchCount, costConch);
			if(conchCount >= costConch)
			{
				UIHelper.EnoughStatus(conchLabel);
			}
			else
			{
				UIHelper.FullStatus(conchLabel, ColorType.RedOutline);
			}
			table.Reposition();
		}

		public override void Close()
		{
			base.Close();
			StopCoroutine(WaitTween());
			// Kills tweens that target the panel itself, which is the dropVe3 drop.
			HOTween.Kill(this);
		}

		/// <summary>
		/// Pressing the cost icon shows its detail; releasing or dragging over it hides the detail.
		/// </summary>
		void OnIconPress(GameObject obj, bool status)
		{
			if(status)
			{
				ItemDetailController.ShowVirtualRes(obj, 100010);
			}
			else
			{
				ItemDetailController.Hide();
			}
		}
	}
}
