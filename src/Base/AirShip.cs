/*
 * Runs the airship challenge screen. The constructor wires the widgets, clones island markers
 * until there is one per ChallengeManager.MaxTimes, and places one reward marker per airship drop
 * config along a star bar. Refresh binds an AirShipBuildingData, rebuilds a ChallengeItem for each
 * existing challenge, subscribes to the data's events, and takes one of three paths: show the
 * start panel, resume a running challenge, or replay the last challenge's stars and then request
 * the next one. Button handlers only send requests through the AirShipBuilding. The view changes
 * when the data raises onAdd, OnDeliver, onRestart, onLoad or onGetSuperReward, and OnDestroy
 * removes those handlers.
 */
using System;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Base
{
	public class AirShipPanelController : LMonoBehaviour
	{
		private const string GUI_PATH = "AirShipPanel";

		/// <summary>
		/// Set in the constructor and reset to null in OnDestroy, so it refers to the live panel
		/// only while one exists.
		/// </summary>
		public static AirShipPanelController Instance;

		private AirShipBuildingData data;

		private List<ChallengeItem> challengeItemList = new List<ChallengeItem>();

		private List<AirShipProgressItem> progressItemList = new List<AirShipProgressItem>();

		//剩余时间
		private UILabel timeLabel;
		//剩余次数
		private UILabel remainLabel;

		private BoxTaskInfoItem boxInfoItem;

		private GameObject midPanel;

		private UIButton midBtn;

		private Task task;

		private UIButton deliverBtn;
		private UILabel deliverLabel;

		private UIGrid boxGrid;
		private Transform curtainTrans;
		private GameObject frontObj;

		private UISprite barSpr;
		/// <summary>
		/// The bar sprite's full width, read once before any fill is applied; OnStarChange later
		/// changes barSpr.width, so the full width must come from this field.
		/// </summary>
		private int barWidth;

		private UILabel starLabel;

		private GameObject mapTouchObj;
		/// <summary>
		/// The highest WorthMin-scale value among airship drop configs; it is the divisor for both
		/// bar fill and marker positions.
		/// </summary>
		private int starMax;

		private AirShipStartPanelController ctrl;

		private GameObject roleObj;
		private UIRoleController roleCtrl;

		public GameObject RewardSpr;

		/// <summary>
		/// The curtain and box-grid tween currently playing; it is replaced whenever boxes slide in
		/// or out, and killed in OnDestroy.
		/// </summary>
		private Sequence playAction;

		/// <summary>
		/// Set when the deliver animation starts; OnDestroy then calls data.Fly().
		/// </summary>
		private bool isComplete;

		public AirShipPanelController(LSharpBehavior behavior)
			: base(behavior)
		{
			Instance = this;
			mBehavior.GetLabel("Info_Middle_TimeTitle").text = LanguageTool.GetText(LanguageAirShipKeys.airship_total_time);
			timeLabel = mBehavior.GetLabel("Info_Middle_TimeLabel");
			mBehavior.GetTabel("Info_Middle_TimeTable").Reposition();
			mBehavior.GetLabel("Info_Middle_RemainTitle").text = LanguageTool.GetText(LanguageAirShipKeys.airship_remain_times);
			remainLabel = mBehavior.GetLabel("Info_Middle_RemainLabel");
			mBehavior.GetTabel("Info_Middle_RemainTable").Reposition();

			boxGrid = mBehavior.GetGrid("Info_Front_Top_Box_Grid");
			curtainTrans = mBehavior.GetCtrl("Info_Front_Top_Box_Curtain").transform;

			boxInfoItem = BoxTaskInfoItem.Create(mBehavior.GetCtrl("Info_Front_BoxInfo"), 0, 0);
			boxInfoItem.gameObject.SetActive(false);
			midPanel = mBehavior.GetCtrl("Info_Middle_Panel");
			midPanel.gameObject.SetActive(false);
			midBtn = mBehavior.GetBtn("Info_Middle_Panel_Touch");
			midBtn.gameObject.SetActive(false);

			frontObj = mBehavior.GetCtrl("Info_Front_Panel");
			barSpr = mBehavior.GetSprite("Info_Front_SuperBar");
			barWidth = barSpr.width;
			starLabel = mBehavior.GetLabel("Info_Front_Reward_Label");

			deliverBtn = mBehavior.GetBtn("Info_Front_DeliverBtn");
			deliverLabel= mBehavior.GetLabel("Info_Front_DeliverLabel");

			GameObject lastIsland = mBehavior.GetCtrl("Island7");
			mapTouchObj = mBehavior.GetCtrl("Info_Back_Panel_Touch");

			roleObj = mBehavior.GetCtrl("RoleTrans");

			// The distance from Island1 to Island7 is the horizontal length of one repeat of the
			// island layout, so each clone is shifted by a multiple of it.
			float islandOffsetX = lastIsland.transform.localPosition.x - mBehavior.GetCtrl("Island1").transform.localPosition.x;
			GameObject island;
			GameObject newIsland = null;
			// Island1 to Island7 exist in the prefab, so clones start at Island8. The while loop
			// reduces i+1 into the range 1..6 and counts the wraps in j. For example, i = 7 gives
			// num 2 and j 1, producing Island8 one span right of Island2; i = 12 gives num 1 and j
			// 2.
			for (int i = 7, count = ChallengeManager.Instance.MaxTimes; i < count; ++i)
			{
				int num = i + 1;
				int j = 0;
				while (num > 6)
				{
					num -= 6;
					j++;
				}
				island = mBehavior.GetCtrl(string.Format("Island{0}", num));
				newIsland = NGUITools.AddChild(island.transform.parent.gameObject, island);
				newIsland.name = string.Format("Island{0}", i + 1);
				newIsland.transform.localPosition = island.transform.localPosition;
				newIsland.transform.localPosition += new Vector3(islandOffsetX * j, 0.0f, 0.0f);
			}
			// GetIsland later looks up islands above 7 by the names given to these clones.
			mBehavior.RecordUI(newIsland.transform.parent, false);

			starMax = DropManager.Instance.GetWorthMaxByType((int)DropType.Airship);
			GameObject progressItemTemplate = mBehavior.GetCtrl("AirShipProgressItem");
			GameObject gO = null;
			var configList = DropManager.Instance.GetConfigsByType((int)DropType.Airship);
			AirShipProgressItem item = null;
			// The last config reuses the fixed marker at the bar's end. The others are cloned and
			// placed at barWidth * WorthMin / starMax. For example, a width of 400, WorthMin 30
			// and starMax 120 place a marker at x = 100.
			for (int i = 0, count = configList.Count; i < count; ++i)
			{
				if (i == count - 1)
				{
					gO = mBehavior.GetCtrl("Info_Front_AirShipProgressItem");
				}
				else
				{
					gO = NGUITools.AddChild(barSpr.gameObject, progressItemTemplate);
					gO.SetActive(true);
					gO.transform.localPosition = new Vector3((float)barWidth * configList[i].WorthMin / starMax, 0.0f, 0.0f);
				}
				item = gO.GetLSharp<AirShipProgressItem>();
				item.Set(i, configList[i]);
				item.onClick = new SystemDelegate.DoubleIntDelegate(this.OnProgressItemClick);
				progressItemList.Add(item);
			}

			RewardSpr = mBehavior.GetCtrl("Info_Front_Reward_Spr");

			EventDelegate.Add(midBtn.onClick, this.CloseBoxInfo);
			EventDelegate.Add(mBehavior.GetBtn("Info_Middle_RestartBtn").onClick, this.OnRestartClick);
			EventDelegate.Add(deliverBtn.onClick, this.OnDeliverClick);

			UILabel label = mBehavior.GetLabel("Info_Middle_RestartLabel");
			label.text = LanguageTool.GetText(LanguageAirShipKeys.airship_restart);
			UIHelper.SetYellowBtnLabel(label);
			deliverLabel.text = LanguageTool.GetText(LanguageAirShipKeys.airship_deliver);
			UIHelper.SetYellowBtnLabel(deliverLabel);
		}

		/// <summary>
		/// The constructor has no building data, so Refresh must follow it before the panel is
		/// usable.
		/// </summary>
		public static void Create(AirShipBuildingData cityhallData)
		{
			GameObject ctrl = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
			ctrl.GetLSharp<AirShipPanelController>().Refresh(cityhallData);
		}

		public void Refresh(AirShipBuildingData cityhallData)
		{
			data = cityhallData;

			mBehavior.GetLabel("BG_Top_Anim_Title").text = data.build.config.Name;
			remainLabel.text = data.ResumeTimes + string.Empty;

			timeLabel.text = string.Empty;

			// A positive CurrentChallenge means a run is under way. The total time is shown at
			// once, and the per-second task starts only while the data is unfinished; RefreshTime
			// reports whether more ticks are wanted.
			if (data.CurrentChallenge > 0)
			{
				//开始任务
				midPanel.gameObject.SetActive(true);
				timeLabel.text = Timer.GetFormatTime(data.GetTotalTimeInterval());

				if (!data.IsFinish())
				{
					task = CreateTimeTask(0, 1, RefreshTime);
					task.Start();
				}
			}

			ChallengeItem item = null;
			GameObject island = null;
			AirShipBuildingData.ChallengeData challengeData = null;
			// One ChallengeItem is created for each challenge id from 1 to CurrentChallenge, on
			// the island of the same number. Missing data is logged and skipped, so list positions
			// can fall behind challenge ids.
			for (int i = 0, count = data.CurrentChallenge; i < count; ++i)
			{
					challengeData = data.GetChallengeDataByID(i + 1);
					if (challengeData != null)
					{
						island = GetIsland(i + 1);
						item = ChallengeItem.Create(island, i + 1, challengeData);
						item.transform.localPosition = GetPos(island, challengeData.Pos);
						challengeItemList.Add(item);
					}
					else
					{
						BJDebug.LogCR(this, string.Format("challengeData is null,id:{0}", i + 1));
					}
			}

			// These handlers drive every later view change and are removed in OnDestroy.
			data.onAdd += OnAdd;
			data.OnDeliver += OnComplete;
			data.onRestart += OnRestart;
			data.onLoad += OnLoad;
			data.onGetSuperReward += RefreshProgressItem;

			// Delivery stays disabled until OnLoad finds every box loaded.
			deliverBtn.isEnabled = deliverLabel.enabled =  false;

			if (data.CurrentChallenge <= 0)
			{
				OnStarChange(data.StarCount);
				ctrl = AirShipStartPanelController.Create(this.StartNextChallenge, this.End);
			}
			else
			{
				if (data.IsStart())
				{
					CenterOn(data.CurrentChallenge);
					CreateBoxItem();
					CreateRoleObj(data.GetChallengeDataByID(data.CurrentChallenge).HeadID);
					OnLoad();
					OnStarChange(data.StarCount);
				}
				else
				{
					// The last challenge is done but the next has not begun. The bar first shows
					// the total minus that challenge's stars, and OnPlayFinish shows the full
					// total after the star animation. For example, 50 stars with a StarLevel of 3
					// shows 47, then 50.
					int num = challengeItemList.Count > 0 ? challengeItemList[challengeItemList.Count - 1].StarLevel : 0;
					OnStarChange(data.StarCount - num);
					mapTouchObj.SetActive(false);
					CenterOn(data.CurrentChallenge + 1, this.PlayStarAnim);
				}
			}

			// These values are captured once for the info dialog text. Dividing by 3600 turns, for
			// example, 7200 into 2.
			float t1 = ChallengeManager.Instance.GetLongTime(data.CurrentChallenge, 3) / 3600f;
			float t2 = ChallengeManager.Instance.GetLongTime(data.CurrentChallenge, 2) / 3600f;
			EventDelegate.Add(mBehavior.GetBtn("InfoBtn").onClick, delegate { ConfirmDlg.CreateInfoWithPivot(LanguageTool.GetText("airship_detail", 1, t1, 3, t2, 2, t2, 1), UIWidget.Pivot.Left); });
		}

		private bool RefreshTime()
		{
			timeLabel.text = Timer.GetFormatTime(data.GetTotalTimeInterval());
			return !data.IsFinish();
		}

		/// <summary>
		/// If the last item earned stars, its own animation plays; otherwise it goes straight to
		/// OnPlayFinish. With no items nothing runs, so the map touch stays off and no next
		/// challenge is requested.
		/// </summary>
		private void PlayStarAnim()
		{
			if (challengeItemList.Count > 0)
			{
				if (challengeItemList[challengeItemList.Count - 1].StarLevel > 0)
				{
					challengeItemList[challengeItemList.Count - 1].PlayStarAnim();
				}
				else
				{
					OnPlayFinish();
				}
			}
		}

		/// <summary>
		/// This ends the star replay: the true total is shown, map input is restored, and the next
		/// challenge is requested.
		/// </summary>
		private void OnPlayFinish()
		{
			OnStarChange(data.StarCount);
			mapTouchObj.SetActive(true);
			StartNextChallenge();
		}

		/// <summary>
		/// The reward sprite's scale tween leads to OnPlayFinish, so calling this continues the
		/// replay path.
		/// </summary>
		public void RewardSprAnim()
		{
			TweenScale scale = RewardSpr.GetComponent<TweenScale>();
			scale.SetOnFinished(this.OnPlayFinish);
			scale.PlayForward();
		}

		/// <summary>
		/// Indexes up to 3 never scroll, and the callback runs at once. Past the built items the
		/// view shifts by -300; past MaxTimes the shift is 500 instead. The index is then clamped
		/// to the list. For example, with 5 items, index 6 and MaxTimes 10, it centers on item 5
		/// with offset -300. When no SpringPanel comes back, the callback is not attached.
		/// </summary>
		private void CenterOn(int index, SpringPanel.OnFinished onFinish = null)
		{
			if (index > 3)
			{
				Vector3 offset = index > challengeItemList.Count ? new Vector3(-300.0f, 0.0f)
					: Vector3.zero;
				offset = index > ChallengeManager.Instance.MaxTimes ? new Vector3(500.0f, 0.0f) : offset;
				index = Mathf.Min(index, challengeItemList.Count);
				SpringPanel sp = 
				challengeItemList[index - 1].CenterOn(offset);
				if (sp != null && onFinish != null)
				{
					sp.onFinished = onFinish;
				}
			}
			else
			{
				if (onFinish != null)
					onFinish();
			}
		}

		/// <summary>
		/// Slot positions come from the RecordVe3 component on the island, selected by the
		/// challenge's Pos.
		/// </summary>
		private Vector3 GetPos(GameObject island, int index)
		{
			return island.GetComponent<RecordVe3>().GetPos(index);
		}

		private GameObject GetIsland(int index)
		{
			return mBehavior.GetCtrl(string.Format("Island{0}", index));
		}

		/// <summary>
		/// The grid is rebuilt from the current challenge's boxes. The grid is first moved 700
		/// right, then the curtain rises 200, the grid slides back to its resting place, and the
		/// curtain drops. Setting the offset before the tween is what makes the grid slide in from
		/// the side.
		/// </summary>
		private void CreateBoxItem()
		{
			NGUITools.DestroyChildren(boxGrid.transform);
			ChallengeBoxItem item = null;
			var boxes = data.GetChallengeDataByID(data.CurrentChallenge).GetAllBox();
			foreach (var v in boxes)
			{
				item = ChallengeBoxItem.Create(boxGrid.gameObject, v);
				item.onClick = this.OnBoxClick;
			}
			boxGrid.Reposition();

			playAction = new Sequence(new SequenceParms());

			Vector3 pos = curtainTrans.localPosition;
			Vector3 curtainPos = boxGrid.transform.localPosition;
			boxGrid.transform.localPosition = new Vector3(curtainPos.x + 700, curtainPos.y, curtainPos.z);

			playAction.Append(HOTween.To(curtainTrans, 0.5f, new TweenParms().Prop("localPosition", new Vector3(pos.x, pos.y + 200.0f, pos.z))));
			playAction.Append(HOTween.To(boxGrid.transform, 0.6f, new TweenParms().Prop("localPosition", curtainPos)));
			playAction.Append(HOTween.To(curtainTrans, 0.5f, new TweenParms().Prop("localPosition", pos)));
			playAction.Play();

			AudioManager.Instance.PlaySound("challenge_show");
		}

		/// <summary>
		/// Already-loaded boxes open nothing. Both handlers are reassigned on every open, so they
		/// act on the last clicked id.
		/// </summary>
		private void OnBoxClick(int id, Transform anchor, RewardInfo reward)
		{
			AirShipBuildingData.BoxData data = this.data.GetBoxById(id);
			if (data.IsLoad)
			{
				return;
			}
			midBtn.gameObject.SetActive(true);
			boxInfoItem.gameObject.SetActive(true);
			boxInfoItem.transform.position = anchor.position;
			boxInfoItem.Refresh(reward.GetItem(101).GetNum(), reward.GetItem(100003).GetNum());

			boxInfoItem.onPutClick = () =>
			{
				// Box state is read again at press time because it can change while the window is
				// open.
				AirShipBuildingData.BoxData subdata = this.data.GetBoxById(id);
				if (subdata.IsLoad || subdata.Item == null)
				{
					return;
				}

				// When CostCheck reports enough, the load request is sent here. The delegate
				// passed to it sends the same request along a path decided inside CostCheck.
				bool isEnough = RewardManager.Instance.CostCheck(RuleInfo<CostInfo>.Create(subdata.Item), true, delegate
				{
					var airShipBuilding = ((AirShipBuilding)this.data.build.bd);
					airShipBuilding.SendLoadingBox(this.data.build, this.data.CurrentChallenge, id);
					CloseBoxInfo();
				});
				if (isEnough)
				{
					var airShipBuilding = ((AirShipBuilding)this.data.build.bd);
					airShipBuilding.SendLoadingBox(this.data.build, this.data.CurrentChallenge, id);
					CloseBoxInfo();
				}
			};
			boxInfoItem.onHelpClick = () =>
			{
				// A help request is refused only once the challenge's HelpTimes exceeds the
				// per-challenge limit from ChallengeManager.
				if (this.data.GetChallengeDataByID(this.data.CurrentChallenge).HelpTimes > ChallengeManager.Instance.GetHelpTimesByID(this.data.CurrentChallenge))
				{
					WeakTipController.Create(LanguageTool.GetText(LanguageAirShipKeys.airship_tips_help_times));
					return;
				}

				var airShipBuilding = ((AirShipBuilding)this.data.build.bd);
				airShipBuilding.SendAskHelp(this.data.build, this.data.CurrentChallenge, id);
				CloseBoxInfo();
			};
		}

		/// <summary>
		/// Runs on data.onLoad and when resuming a challenge; delivery is enabled only when every
		/// box of the current challenge is loaded.
		/// </summary>
		private void OnLoad()
		{
			var challengeData = data.GetChallengeDataByID(data.CurrentChallenge);
			bool allLoad = challengeData.AllBoxLoad();
			deliverBtn.isEnabled = deliverLabel.enabled =  allLoad;
		}

		private void CreateRoleObj(int roleId)
		{
			roleId = 4005;
			// The model controller is fetched once and reused by later calls.
			if (roleCtrl == null)
			{
				roleCtrl = UIRoleController.GetModelCtrl(roleObj);
			}
			roleCtrl.Init(roleId);
			// The role plays "finish" in a loop, and a click moves it on to the next name in the
			// list.
			roleCtrl.animList = new List<string> {"finish", "idle"};
			roleCtrl.PlayLoopAnim(roleCtrl.animList[0]);
			roleCtrl.onClickFinish = roleCtrl.PlayNextAnim;

			roleObj = roleCtrl.gameObject;
		}

		/// <summary>
		/// The sound also plays when OnRestart calls this with no window open.
		/// </summary>
		private void CloseBoxInfo()
		{
			AudioManager.Instance.PlaySound("order_finish");
			midBtn.gameObject.SetActive(false);
			if (boxInfoItem != null)
			{
				boxInfoItem.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Asks only when IsNext allows it. Unity's integer Random.Range excludes its upper bound,
		/// so the third argument is 1 or 2. The new challenge arrives through onAdd.
		/// </summary>
		private void StartNextChallenge()
		{
			if (data.IsNext())
			{
				var airShipBuilding = ((AirShipBuilding)data.build.bd);
				airShipBuilding.SendChallengeData(data.build, data.CurrentChallenge + 1, UnityEngine.Random.Range(1, 3), GetHeadID());
			}
		}

		private int GetHeadID()
		{
			// Picks one Role building config at random and uses its Id as the head id.
			List<BuildingConfig>configList =  BuildingManager.Instance.GetBuildingConfigsByType(BuildingType.Role);
			int num = UnityEngine.Random.Range(0, configList.Count);
			return configList[num].Id;
		}

		/// <summary>
		/// This reverses the CreateBoxItem motion: the curtain rises, the grid slides 700 right
		/// from its current spot, and the curtain falls. End then closes the panel, and isComplete
		/// makes OnDestroy call Fly.
		/// </summary>
		private void OnComplete(int challengeID, AirShipBuildingData.ChallengeData challengeData)
		{
			playAction = new Sequence(new SequenceParms().OnComplete(End));

			Vector3 pos = curtainTrans.localPosition;
			Vector3 curtainPos = boxGrid.transform.localPosition;

			playAction.Append(HOTween.To(curtainTrans, 0.5f, new TweenParms().Prop("localPosition", new Vector3(pos.x, pos.y + 200.0f, pos.z)).Ease(EaseType.EaseInOutQuad)));
			playAction.Append(HOTween.To(boxGrid.transform, 0.6f, new TweenParms().Prop("localPosition", new Vector3(curtainPos.x + 700, curtainPos.y, curtainPos.z)).Ease(EaseType.EaseInOutQuad)));
			playAction.Append(HOTween.To(curtainTrans, 0.5f, new TweenParms().Prop("localPosition", pos).Ease(EaseType.EaseInOutQuad)));
			playAction.Play();

			isComplete = true;
		}

		private void OnAdd(int challengeId, AirShipBuildingData.ChallengeData challengeData)
		{
			// For the first challenge, the start panel is closed through its End, which keeps its
			// OnDestroy from closing this panel too. The timer then starts as in Refresh.
			if (challengeId == 1 && data.IsStart())
			{ 
				if (ctrl != null)
				{
					ctrl.End();
					ctrl = null;
				}
				//开始任务
				midPanel.gameObject.SetActive(true);
				timeLabel.text = Timer.GetFormatTime(data.GetTotalTimeInterval());

				if (!data.IsFinish())
				{
					task = CreateTimeTask(0, 1, RefreshTime);
					task.Start();
				}
			}

			// The new challenge gets its island item, role and boxes, and the item plays its
			// entrance animation.
			GameObject island = GetIsland(challengeId);
			ChallengeItem item = ChallengeItem.Create(island, challengeId, challengeData);
			item.transform.localPosition = GetPos(island, challengeData.Pos);
			challengeItemList.Add(item);
			item.Refresh(challengeId, challengeData);
			item.PlayAnim();

			CreateRoleObj(data.GetChallengeDataByID(data.CurrentChallenge).HeadID);

			CreateBoxItem();
		}

		/// <summary>
		/// Rebuilds the empty state: timer stopped, islands, boxes and an open box window removed,
		/// start panel shown again.
		/// </summary>
		private void OnRestart(int times)
		{
			// The star label is also set by OnStarChange; both show data.StarCount.
			remainLabel.text = times + string.Empty;
			OnStarChange(data.StarCount);
			starLabel.text = data.StarCount.ToString();

			if (task != null)
			{
				task.Stop();
				task = null;
			}
			timeLabel.text = string.Empty;
			for (int i = 0, count = challengeItemList.Count; i < count; ++i)
			{
				GameObject.DestroyImmediate(challengeItemList[i].gameObject);
			}
			challengeItemList.Clear();
			NGUITools.DestroyChildren(boxGrid.transform);
			midPanel.gameObject.SetActive(false);
			CloseBoxInfo();

			ctrl = AirShipStartPanelController.Create(this.StartNextChallenge, this.End);
		}

		/// <summary>
		/// Only offered while restarts remain. The screen is reset when the data raises onRestart,
		/// not here.
		/// </summary>
		private void OnRestartClick()
		{
			if (data.ResumeTimes > 0)
			{
				ConfirmDlg.CreateConfirm(delegate
				{
					var airShipBuilding = ((AirShipBuilding)data.build.bd);
					airShipBuilding.SendRestart(data.build);
				}, null, LanguageTool.GetText(LanguageAirShipKeys.airship_tips_restart));
			}
		}

		/// <summary>
		/// The button is disabled as soon as the request goes out, so repeated taps send one
		/// deliver per enabling.
		/// </summary>
		private void OnDeliverClick()
		{
			if (data.GetChallengeDataByID(data.CurrentChallenge).AllBoxLoad())
			{
				deliverBtn.isEnabled = deliverLabel.enabled =  false;
				var airShipBuilding = ((AirShipBuilding)data.build.bd);
				airShipBuilding.SendDeliverGoods(data.build, data.CurrentChallenge);
			}
		}

		/// <summary>
		/// Forwards the marker's position index and drop config ID as the claim request.
		/// </summary>
		private void OnProgressItemClick(int index, int boxId)
		{
			var airShipBuilding = ((AirShipBuilding)data.build.bd);
			airShipBuilding.SendGetSuperReward(data.build, index, boxId);
		}

		/// <summary>
		/// The bar is hidden when the fraction is not positive. Otherwise its width is barWidth
		/// times the fraction, rounded down; for example, 30 of 120 stars with a width of 400 gives
		/// 100. The markers are refreshed with the same count, which during the replay is lower
		/// than data.StarCount.
		/// </summary>
		private void OnStarChange(int count)
		{
			starLabel.text = count.ToString();
			float num = (float)count / starMax;
			barSpr.enabled = num > float.Epsilon;
			if (barSpr.enabled)
			{
				barSpr.width = Mathf.FloorToInt(barWidth * num);
			}

			RefreshProgressItem(count);
		}

		/// <summary>
		/// This overload exists for onGetSuperReward and uses the current total.
		/// </summary>
		private void RefreshProgressItem()
		{
			RefreshProgressItem(data.StarCount);
		}

		private void RefreshProgressItem(int count)
		{
			for (int i = 0, iLen = progressItemList.Count; i < iLen; ++i)
			{
				progressItemList[i].Refresh(count, data);
			}
		}

		/// <summary>
		/// Closes this panel. It is the start panel's destroy callback and the end step of the
		/// deliver animation.
		/// </summary>
		private void End()
		{
			mBehavior.GetComponent<UIComponent>().End();
		}

		/// <summary>
		/// The running sequence is stopped, and Fly is sent only after a delivery, before the data
		/// handlers are detached.
		/// </summary>
		public override void OnDestroy()
		{
			base.OnDestroy();

			Instance = null;

			if (playAction != null)
			{
				playAction.Kill();
			}

			if (isComplete)
			{
				data.Fly();
			}
			data.OnDeliver -= OnComplete;
			data.onAdd -= OnAdd;
			data.onRestart -= OnRestart;
			data.onLoad -= OnLoad;
			data.onGetSuperReward -= RefreshProgressItem;
		}
	}

	/// <summary>
	/// One reward marker on the star bar. Set binds its config and threshold, Refresh recomputes
	/// claimed and claimable state, a click reports a claim only when claimable, and pressing shows
	/// the reward preview.
	/// </summary>
	public class AirShipProgressItem : LMonoBehaviour
	{
		private UISprite icon;
		private UILabel label;
		private UIButton btn;
		private GameObject effectObj;
		public int Count { get; private set; }

		public SystemDelegate.DoubleIntDelegate onClick;

		private int index;
		private DropConfig dropConfig;

		private GameObject topObj;
		private RewardInfo rewardInfo;

		bool enable;

		public AirShipProgressItem(LSharpBehavior behavior)
			: base(behavior)
		{
			icon = behavior.GetSprite("Icon");
			label = behavior.GetLabel("Label");
			btn = behavior.GetBtn("Icon");
			effectObj = behavior.GetCtrl("AirShipPanel_effect");
			topObj = behavior.GetCtrl("TopAnchor");

			EventDelegate.Add(btn.onClick, OnClick);
			UIEventListener.Get(btn.gameObject).onPress += OnIconPress;
		}

		public void Set(int i, DropConfig config)
		{
			index = i;
			dropConfig = config;
			rewardInfo = dropConfig.GetDropReward();
			Count = config.WorthMin;
			label.text = Count.ToString();
		}

		public void Refresh(int starCount, AirShipBuildingData data)
		{
			// A marker counts as claimed if IsGet matches either its position index or its drop
			// config ID.
			bool status = data.IsGet(index) || data.IsGet(dropConfig.ID);
			icon.spriteName = status ? "box_open" : "box";
			UIHelper.AdaptiveSprite(icon);
			// Claimable means unclaimed with the threshold reached. For example, a Count of 30
			// with 29 stars is not claimable, and with 30 stars it is.
			enable = !status && starCount >= Count;
			if (effectObj != null)
			{
				effectObj.SetActive(enable);
			}
		}

		private void OnClick()
		{
			if (enable && onClick != null)
			{
				onClick.Invoke(index, dropConfig.ID);
			}
		}

		/// <summary>
		/// Press shows the reward preview anchored at TopAnchor, and release hides it; nothing
		/// happens when no AirShipBoxRewardController exists.
		/// </summary>
		private void OnIconPress(GameObject obj, bool status)
		{
			if (AirShipBoxRewardController.Instance == null)
			{
				return;
			}
			if (status)
			{
				AirShipBoxRewardController.Instance.Set(topObj, rewardInfo);
			}
			else
			{
				AirShipBoxRewardController.Instance.Hide();
			}
		}
	}

	/// <summary>
	/// Pre-start screen. Its Start button calls onStart. If it is destroyed in any way other than
	/// End, onDestroy runs, and AirShipPanelController passes its own End there.
	/// </summary>
	public class AirShipStartPanelController : LMonoBehaviour
	{
		private const string GUI_PATH = "AirShipStartPanel";

		//开始任务的事件
		private EventNotificationCenter.Callback onStart;
		//界面被销毁的事件
		private EventNotificationCenter.Callback onDestroy;

		/// <summary>
		/// Cleared by End so that an intended close does not also close the airship panel.
		/// </summary>
		private bool destroyAirShipPanel = true;

		public AirShipStartPanelController(LSharpBehavior behavior)
			: base(behavior)
		{
			EventDelegate.Add(behavior.GetBtn("Info_StartBtn").onClick, OnClick);

			UILabel label = behavior.GetLabel("Info_Title");
			label.text = LanguageTool.GetText(LanguageAirShipKeys.airship_title);
			UIHelper.SetDarkGreenLabel(label);
			label = behavior.GetLabel("Info_Desc");
			label.text = LanguageTool.GetText(LanguageAirShipKeys.airship_desc);
			UIHelper.SetBrownLabel(label);
			label = behavior.GetLabel("Info_StartLabel");
			label.text = LanguageTool.GetText(LanguageAirShipKeys.airship_start);
			UIHelper.SetYellowBtnLabel(label);
		}

		public static AirShipStartPanelController Create(EventNotificationCenter.Callback onStartClick, EventNotificationCenter.Callback onDestroy)
		{
			var item = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH).GetLSharp<AirShipStartPanelController>();
			item.Refresh();
			item.onStart = onStartClick;
			item.onDestroy = onDestroy;
			return item;
		}

		private void Refresh()
		{
		}

		private void OnClick()
		{
			if (onStart != null)
			{
				onStart();
			}
		}

		/// <summary>
		/// Used by AirShipPanelController once the first challenge arrives.
		/// </summary>
		public void End()
		{
			destroyAirShipPanel = false;
			mBehavior.GetComponent<UIComponent>().End();
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			if (destroyAirShipPanel && onDestroy != null)
			{
				onDestroy();
			}
		}
	}
}
