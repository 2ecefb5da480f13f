/*
 * Tracks the player's mainline task lines. Reward and unit config are loaded once on
 * "Manager_Init". On "fetch_player_info", the server's line records are split into finished line
 * ids and in-progress MainTaskInfo entries keyed by line id. A line becomes enabled when
 * TaskTriggerManager broadcasts "check_task_trigger" with it. It moves into infoDic only after
 * RequestTask succeeds, and into finishLineList once CompleteTask advances it past its last group.
 * Progress and trigger changes end in Notify, which makes the notify button re-read CheckNotify.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Base
{
	public class MainTaskManager : LMonoBehaviour 
	{
		/// <summary>
		/// Used both as the navigation path id that supplies notifyLv and as the NotifyManager
		/// button id.
		/// </summary>
		public const int NOTIFY_ID = 201;

		public static MainTaskManager Instance;

		/// <summary>
		/// Unit rows are grouped by GroupId and attached to the reward row from Config_Path whose
		/// ID equals that group id.
		/// </summary>
		const string Config_Unit_Path = "GameConfigMainlineTask";
		const string Config_Path = "GameConfigMainlineReward";

		/// <summary>
		/// Set only by "build_init_finish" and reset by LoadNetInfo; while false, CheckNotify still
		/// counts but does not call HitActive.
		/// </summary>
		private bool isInit = false;
		private int notifyLv;//op lv

		private Dictionary<int, MainTaskConfig> configDic = new Dictionary<int, MainTaskConfig>();
		private Dictionary<int, MainTaskInfo> infoDic = new Dictionary<int, MainTaskInfo>();//taskline id
		/// <summary>
		/// Line ids whose server record had no config left, meaning they ran past their last group.
		/// </summary>
		private List<int> finishLineList = new List<int>();
		/// <summary>
		/// Line ids that are triggered but not yet requested from the server; RequestTask's success
		/// moves them into infoDic.
		/// </summary>
		private List<int> enableTaskList = new List<int>();
		/// <summary>
		/// Gathers the GroupID of each complete line on every CheckNotify run; emptied with the
		/// player data.
		/// </summary>
		private List<int> ignoreList = new List<int>();

		/// <summary>
		/// Kept so a new delayed panel request stops the pending one rather than opening two
		/// panels.
		/// </summary>
		UnityEngine.Coroutine _DelayCreateInfoPanelCoroutine;

		/// <summary>
		/// Only lifecycle listeners are registered here; the progress and trigger listeners wait
		/// until player data exists in LoadNetInfo.
		/// </summary>
		public MainTaskManager(LSharpBehavior behavior) : base(behavior)
		{
			Instance = this;

			EventNotificationCenter.GetInstance().AddListener("Manager_Init", Init);
			EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
			EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", LoadNetInfo);
			EventNotificationCenter.GetInstance().AddListener("player_info_clear", ClearPlayerInfo);
			EventNotificationCenter.GetInstance().AddListener("ui_init_over", AddNotifyEvent);
			EventNotificationCenter.GetInstance().AddListener("build_init_finish", SetIsInit);
		}

		/// <summary>
		/// Example: unit rows with GroupId 5 collect in dic[5], and reward row ID 5 then gets
		/// UpdateUnit with that list. Reward rows with no matching group are stored without units.
		/// A duplicate reward ID makes Dictionary.Add throw.
		/// </summary>
		void Init()
		{
			var dic = new Dictionary<int, List<MainTaskUnitConfig>>();
			var unitJson = BJUtility.LoadJsonConfig(Config_Unit_Path)["root"];
			for (int i = 0; i < unitJson.GetLength(); i++)
			{
				var unit = new MainTaskUnitConfig(unitJson.Get(i));
				if (!dic.ContainsKey(unit.GroupId))
					dic.Add(unit.GroupId, new List<MainTaskUnitConfig>());
				dic[unit.GroupId].Add(unit);
			}

			var json = BJUtility.LoadJsonConfig(Config_Path)["root"];
			for (int i = 0; i < json.GetLength(); i++)
			{
				var obj = new MainTaskConfig(json.Get(i));
				if (dic.ContainsKey(obj.ID))
					obj.UpdateUnit(dic[obj.ID]);
				configDic.Add(obj.ID, obj);
			}

		}

		/// <summary>
		/// Drops the static instance and all config and player data, and unhooks the lifecycle
		/// listeners.
		/// </summary>
		void Clear()
		{
			Instance = null;
			ignoreList.Clear();
			infoDic.Clear();
			finishLineList.Clear();
			enableTaskList.Clear();
			configDic.Clear();

			EventNotificationCenter.GetInstance().RemoveListener("Manager_Init", Init);
			EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
			EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", LoadNetInfo);
			EventNotificationCenter.GetInstance().RemoveListener("player_info_clear", ClearPlayerInfo);
			EventNotificationCenter.GetInstance().RemoveListener("ui_init_over", AddNotifyEvent);
		}

		void LoadNetInfo(JsonValue json)
		{
			var data = NavigationDataManager.Instance.GetNavPathConfig(NOTIFY_ID);
			notifyLv = data.level;
			// Cleared so HitActive is not called until buildings report they are ready again.
			isInit = false;

			var jsonList = json.Get("mainlineTaskInfo");
			for (int i = 0; i < jsonList.GetLength(); i++) 
			{
				var info = new MainTaskInfo(jsonList.Get(i));
				// A record with no config has finished its last group, so only its id is kept. A
				// repeated line id would make infoDic.Add throw.
				if (info.Config == null)
					finishLineList.Add(info.LineID);
				else
					infoDic.Add(info.LineID, info);
			}

			// These are registered before OnTrigger so that the broadcast it sends reaches
			// CheckNewTask.
			EventNotificationCenter.GetInstance().AddListener<int, int>("add_task_info_value", AddTaskInfoValue);
			EventNotificationCenter.GetInstance().AddListener<int, int>("set_task_info_value", SetTaskInfoValue);
			EventNotificationCenter.GetInstance().AddListener<List<int>>("check_task_trigger", CheckNewTask);
			TaskTriggerManager.Instance.OnTrigger();
		}

		void ClearPlayerInfo()
		{
			ignoreList.Clear();
			infoDic.Clear();
			finishLineList.Clear();
			enableTaskList.Clear();

			EventNotificationCenter.GetInstance().RemoveListener<int, int>("add_task_info_value", AddTaskInfoValue);
			EventNotificationCenter.GetInstance().RemoveListener<int, int>("set_task_info_value", SetTaskInfoValue);
			EventNotificationCenter.GetInstance().RemoveListener<List<int>>("check_task_trigger", CheckNewTask);
		}

		/// <summary>
		/// One-shot: the listener removes itself after the first build finish.
		/// </summary>
		void SetIsInit()
		{
			isInit = true;
			Notify();
			EventNotificationCenter.GetInstance().RemoveListener("build_init_finish", SetIsInit);

		}

		/// <summary>
		/// In visit mode the notify button is never hooked up, so CheckNotify is not used.
		/// </summary>
		void AddNotifyEvent()
		{
			if (GlobalConfig.isVisitModel)
				return;

			NotifyManager.Instance.GetOpBtn(NOTIFY_ID).SetNotifyEvent(CheckNotify);
			Notify();
		}

		/// <summary>
		/// True for any id not in progress, including finished and unknown ids.
		/// </summary>
		public bool IsNewTask(int lineId)
		{
			return !infoDic.ContainsKey(lineId);
		}

		/// <summary>
		/// Each line is enabled at most once. Example: newList [1,2,3], where 1 is finished and 2
		/// is in infoDic, adds only 3.
		/// </summary>
		void CheckNewTask(List<int> newList)
		{
			var addList = newList.FindAll(i => !finishLineList.Contains(i) 
			                              && !enableTaskList.Contains(i) 
			                              && !infoDic.ContainsKey(i));

			enableTaskList.AddRange(addList);

			Notify();

			if (MainTaskController.Instance != null)
				MainTaskController.Instance.Refresh();
		}

		void Notify()
		{
			NotifyManager.Instance.Notify(MainTaskManager.NOTIFY_ID);
		}

		/// <summary>
		/// Returns 0 below the open level, 1 when some line waits to be requested, and 2 when any
		/// in-progress line is complete, which overrides 1. Example: one enabled id plus one
		/// complete line gives 2. HitActive gets true only for the result 1.
		/// </summary>
		int CheckNotify()
		{
			if (notifyLv > PlayerLevelManager.Instance.currentLevel)
				return 0;

			int count = 0;

			if (enableTaskList.Count > 0)
				count = 1;
			
			foreach (var value in infoDic.Values)
			{
				if (value.IsComplete())
				{
					count = 2;
					ignoreList.Add(value.GroupID);
				}
			}

			if (isInit)
			{
				MainTaskController.HitActive(count == 1);
			}

			return count;
		}

		/// <summary>
		/// The amount goes to every in-progress line. The flag is true if any line is complete
		/// after the update, even one that was already complete, and only then is the open panel
		/// refreshed.
		/// </summary>
		void AddTaskInfoValue(int taskId, int num)
		{
			bool flag = false;

			foreach (var value in infoDic.Values)
			{
				value.AddInfoValue(taskId, num);
				flag |= value.IsComplete(); 
			}

			if (MainTaskController.Instance != null && flag)
				MainTaskController.Instance.Refresh();
			
			Notify();
		}

		/// <summary>
		/// Same flow as AddTaskInfoValue, but it overwrites the value instead of adding to it.
		/// </summary>
		void SetTaskInfoValue(int taskId, int num)
		{
			bool flag = false;

			foreach (var value in infoDic.Values)
			{
				value.SetInfoValue(taskId, num);
				flag |= value.IsComplete(); 
			}

			if (MainTaskController.Instance != null && flag)
				MainTaskController.Instance.Refresh();
			
			Notify();
		}

		void DelayCreateInfoPanel(int id)
		{
			if (_DelayCreateInfoPanelCoroutine != null)
				StopCoroutine(_DelayCreateInfoPanelCoroutine);
			_DelayCreateInfoPanelCoroutine = StartCoroutine(_DelayCreateInfoPanel(id));
		}

		/// <summary>
		/// Waits 0.5s. If a level-up panel is open, it waits frame by frame until the panel closes,
		/// then another 0.5s. It gives up while a guide runs, and opens the panel only if the line
		/// is still in progress.
		/// </summary>
		System.Collections.IEnumerator _DelayCreateInfoPanel(int taskId)
		{
			yield return new WaitForSeconds(0.5f);

			if (LevelUpPanelController.Instance != null)
			{
				while (LevelUpPanelController.Instance != null)
				{
					yield return 0;
				}

				yield return new WaitForSeconds(0.5f);
			}

			if (GuideController.Instance.IsGuiding())
				yield break;
			
			if (GetInfo(taskId) != null)
				MainTaskController.Create(taskId);
		}

		public MainTaskConfig GetConfig(int configId)
		{
			return configDic.ContainsKey(configId) ? configDic[configId] : null;
		}

		public MainTaskInfo GetInfo(int id)
		{
			return infoDic.ContainsKey(id) ? infoDic[id] : null;
		}

		/// <summary>
		/// Returns the first config whose PreId matches, in dictionary enumeration order, or null.
		/// </summary>
		public MainTaskConfig GetNext(int taskId)
		{
			foreach (var config in configDic.Values)
			{
				if (config.PreId == taskId)
					return config;
			}

			return null;
		}

		/// <summary>
		/// On success the line advances a group. With no next group it moves to finishLineList;
		/// otherwise its info panel reopens after the delay. The request goes through
		/// SocketDelayManager.
		/// </summary>
		public void CompleteTask(MainTaskInfo info, SystemDelegate.VoidDelegate onComplete = null)
		{
			var cmd = new SocketNetCommand((short)NetProtocol.ON_COMPLETE_MAIN_TASK, (SystemDelegate.NetDelegate)(json =>
			{
				var reward = RuleInfo<RewardInfo>.Create(json);
				// Refresh is paused while the line moves to its next group and the reward plays,
				// then resumed. Panel calls are skipped when the task panel is closed.
				if (MainTaskController.Instance != null)
					MainTaskController.Instance.SetRefresuPause(true);

				info.NextGroup();

				if (info.Config == null)
				{
					finishLineList.Add(info.LineID);
					infoDic.Remove(info.LineID);
				}

				if (onComplete != null)
					onComplete();

				// Currency is applied after onComplete has run and before the completion
				// animation.
				RewardManager.Instance.ProcessCurrency(reward, null, null);
				
				if (MainTaskController.Instance != null)
					MainTaskController.Instance.CompleteAnim(info.LineID,reward);

				if (info.Config != null)
					DelayCreateInfoPanel(info.LineID);

				if (MainTaskController.Instance != null)
					MainTaskController.Instance.SetRefresuPause(false);

			}), (SystemDelegate.NetDelegate)(json =>
			{
				// Only ERR_TASK_NOT_REACH shows a tip; other failure codes are ignored.
				int sc = json["sc"].GetInt();
				if (sc == (int)NetStatusCode.ERR_TASK_NOT_REACH)
					WeakTipController.Create(LanguageTool.GetText("err_task_not_reach"));
			}));

			cmd.AddField("id", info.LineID);
			SocketDelayManager.Instance.SendDelay(cmd);

		}

		/// <summary>
		/// On success the order is: InitTask moves the line from enabled to in progress, then
		/// onComplete runs, then the badge is recomputed.
		/// </summary>
		public void RequestTask(int lineId, SystemDelegate.VoidDelegate onComplete = null)
		{
			var cmd = new SocketNetCommand((short)NetProtocol.ON_REQUEST_MAIN_TASK, json =>
			{
				InitTask(lineId);

				if (onComplete != null)
					onComplete();
				
				Notify();

			}, json =>
			{
				int sc = json["sc"].GetInt();
				if (sc == (int)NetStatusCode.ERR_TRIGGER_NOT_REACH)
					WeakTipController.Create(LanguageTool.GetText("err_trigger_not_reach"));
			});

			cmd.AddField("id", lineId);

			SocketDelayManager.Instance.SendDelay(cmd);
		}

		void InitTask(int lineId)
		{
			enableTaskList.Remove(lineId);
			var info = new MainTaskInfo(lineId);
			// Add throws if the line is already in progress.
			infoDic.Add(info.LineID, info);//lineId unique
		}

		public List<int> GetCurTaskList()
		{
			return infoDic.Keys.ToList();
		}

		/// <summary>
		/// Returns the live list, so a caller's edits change the manager's state.
		/// </summary>
		public List<int> GetEnableTaskList()
		{
			return enableTaskList;
		}

		/// <summary>
		/// On success the skip cost is deducted locally, and the unit's progress is set to its
		/// target so it reads as complete. The request carries InitID, while the local update uses
		/// TaskID. No failure handler is given.
		/// </summary>
		public void SkipTask(MainTaskInfo info, MainTaskUnitConfig unit, SystemDelegate.VoidDelegate onComplete)
		{
			var cmd = new SocketNetCommand((short)NetProtocol.ON_SKIP_MAIN_TASK, json =>
				{
					RewardManager.Instance.ProcessCurrency(null, info.GetSkipCost(unit), null);

					info.SetInfoValue(unit.Info.TaskID, unit.Info.Value);
					
					if (onComplete != null)
						onComplete();
				}, null);
			cmd.AddField("id", info.LineID);
			cmd.AddField("taskId", unit.Info.InitID);
			SocketDelayManager.Instance.SendDelay(cmd);
		}
	}
}
