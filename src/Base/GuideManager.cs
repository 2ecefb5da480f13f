/*
 * Chooses and runs guide tasks from the config dictionary it inherits. PickTasks rebuilds the
 * match list from tasks whose level range fits and that are not ended. Panel-guide tasks instead
 * wait in mWaitTaskDict until an event named by their conditionType reaches TriggerGuide.
 * PickTaskDataAndStartGuide makes the first matched task current and opens or re-inits the guide
 * panel. SendGuideEnd marks the current task ended and, for most types, saves its id and sends
 * command 20011; the reply reaches GuideEnd and FinishTaskNow, which remove the task and start the
 * next one. LoopStatusCheck and CheckGuide read building, inventory and scene state to decide task
 * conditions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
	public class GuideManager : GuideDataManager
	{
		/// <summary>
		/// Set in the constructor; the most recently constructed manager is the one reached through
		/// it.
		/// </summary>
		public static GuideManager Instance;
		
		/// <summary>
		/// Raised by the "Guide_Manager_Init2" event.
		/// </summary>
		public bool GuideStart = false;
		/// <summary>
		/// Raised by the "build_init_finish" event.
		/// </summary>
		public bool buildfinish = false;
		public bool loadfinish = false;

		/// <summary>
		/// True while NetProtocolEventListener is subscribed to "guide_send_event"; keeps it to one
		/// subscription.
		/// </summary>
		private bool mAlreadyAddListner = false;

		static Dictionary<string, int> tj = new Dictionary<string, int>();
		
		public GuideManager(LSharpBehavior behavior)
			: base(behavior)
		{
			Instance = this;
			EventNotificationCenter.GetInstance().AddListener("build_init_finish", BuildFinish);
			EventNotificationCenter.GetInstance().AddListener("Guide_Manager_Init2", StartGuide);
		}

		public void OnChangeScene()
		{
			// Nothing is picked or started while guiding is switched off.
			if (!GuideController.Instance.isGuide)
				return;
			PickTasks();
			if (mMatchTaskDict.Count != 0)
			{
				BJDebug.LogCG(">>>>>Guide find Task count : " + mMatchTaskDict.Count);
                PickTaskDataAndStartGuide();
			}
		}

		protected void PickTasks()
		{
			if (!GuideController.Instance.isGuide)
				return;
			mMatchTaskDict.Clear();
			foreach (var item in mGuideTaskConfigDict.Values)
			{
				// Skips tasks outside the player's level range or already ended.
				if (!CheckStepStatus(item))
					continue;

				if ((GuideController.IsPanelGuide(item.type)) && !item.isEnd)
				{
					if (!mWaitTaskDict.ContainsKey(item.conditionType))
					{
						mWaitTaskDict.Add(item.conditionType, item);
					}
					// Panel guides start only when their event fires and TriggerGuide accepts
					// them.
					EventNotificationCenter.GetInstance().AddListener<string>(item.conditionType, TriggerGuide);
				}


				// Battle and panel guides never enter the match list; the rest are started in list
				// order.
				if (!GuideController.IsBattleType(item.type) && !GuideController.IsPanelGuide(item.type))
				{
					mMatchTaskDict.Add(item);
				}
				else
				{
					continue;
				}
            }
        }

		public bool CheckStepStatus(GuideTaskData taskData)
		{
			int playerLevel = PlayerLevelManager.Instance.currentLevel;
			// A levelLimit of 0 or less means no upper cap. Example: level 5, levelLimit 10:
			// player level 7 passes, 12 fails; with levelLimit 0, level 50 passes.
			bool overLimit = taskData.levelLimit > 0 && playerLevel > taskData.levelLimit;

			if (playerLevel < taskData.level || overLimit || taskData.isEnd)
			{
				return false;
			}
			return true;
		}

        public void PickTaskDataAndStartGuide()
        {
            if (mMatchTaskDict.Count != 0)
            {
				// The first entry wins; TriggerGuide inserts at index 0, so a triggered panel
				// guide runs before the others.
				TaskDataNow = mMatchTaskDict[0];
				AddNetEventListener(TaskDataNow);
            }
            else
            {
				// Nothing matched: the current task is cleared and any open guide panel is told to
				// end.
				TaskDataNow = null;
				if (GuidePanelController.Instance != null)
				{
					GuidePanelController.Instance.EndGuide();
				}
                return;
            }
            if (TaskDataNow != null && !TaskDataNow.isEnd)
            {
                if (GuidePanelController.Instance == null)
                {
                    GuidePanelController.Create();
                }
                else
                {
                    GuidePanelController.Instance.Init();
                }
            }
        }

		public void AddNetEventListener(GuideTaskData taskData)
		{
			// Skipped when a listener is already registered, when the task has no action, or for
			// 20011, the command SendGuideEnd sends itself.
			if (mAlreadyAddListner || taskData.action == 0 || taskData.action == 20011) return;			

			// Records the protocol the guide is waiting for; reset to -1 when the event arrives or
			// the guide ends.
			GuideController.Instance.NetProtocolNow = taskData.action;
            EventNotificationCenter.GetInstance().AddListener("guide_send_event", NetProtocolEventListener);
            mAlreadyAddListner = true;
		}

        public void NetProtocolEventListener()
        {
            // One-shot: the listener removes itself, then the guide resumes through a new panel or
            // TryGuide.
            if (mAlreadyAddListner)
            {
				GuideController.Instance.NetProtocolNow = -1;
                mAlreadyAddListner = false;
                EventNotificationCenter.GetInstance().RemoveListener("guide_send_event", NetProtocolEventListener);
                if (GuidePanelController.Instance == null)
                {
                    GuidePanelController.Create();
                }
                else
                {
                    GuidePanelController.Instance.TryGuide();
                }                
            }
        }

		public void StartGuide()
		{
			GuideStart = true;
		}

		public void SendGuideEnd(bool forceEnd = false)
		{
            // A call-panel guide stays open while an object named by its configid is still in the
            // scene, unless forceEnd is passed.
            if (GuideController.IsCallPanelGuide(Instance.TaskDataNow.type) && !forceEnd && GameObject.Find(TaskDataNow.conditionContent.Get("configid").GetString()) != null)
            {
                return;
            }


            if (HTSceneManager.GetInstance().IsScene(HTSceneManager.GetInstance().sceneMain) && !HTSceneManager.GetInstance().IsLoadingScene())
            {
                // On the main scene the 3D build status is switched off here; GuideEnd switches it
                // back on.
                GuidePanelController.Instance.Switch3DBuildStatus(null, false);
            }


            // Marked ended before branching so the following PickTasks skips it.
            TaskDataNow.isEnd = true;
            // Show guides finish locally, with no session save and no server command.
            if (TaskDataNow.type == GuideController.TaskType.G_ShowGuide)
            {
                GuideEnd(null);
                return;
            }
            // The end id is saved to the session before the server is told; the reply handler
            // GuideEnd continues the flow.
            SessionManager.GetInstance().SetGuideEndId(TaskDataNow.id);
            SessionManager.GetInstance().Save();

            SocketNetCommand netCommand = new SocketNetCommand(GuidePanelController.Instance.behavior, 20011, GuideEnd);
            netCommand.AddField("isGuide", 1);
            netCommand.AddField("guideId", TaskDataNow.id);
            netCommand.AddField("guideStep", 0);
            netCommand.AddField("guideIsEnd", 1);

            SocketDelayManager.Instance.SendDelay(netCommand);
        }

        private void GuideEnd(JsonValue json)
        {
            if (!GuidePanelController.Instance.ThreeDBuildStatus && HTSceneManager.GetInstance().IsScene(HTSceneManager.GetInstance().sceneMain) && !HTSceneManager.GetInstance().IsLoadingScene())
            {
                GuidePanelController.Instance.Switch3DBuildStatus(null, true);
            }

            // Clears the awaited protocol and listener flag so the next task can register its own.
            GuideController.Instance.NetProtocolNow = -1;
            mAlreadyAddListner = false;
            FinishTaskNow();
        }

		public void FinishTaskNow()
		{
			BJDebug.LogCG(">>>>Guide Finish: Guide Id:"+TaskDataNow.id);
			// The finished task is removed and the list rebuilt; if nothing remains,
			// PickTaskDataAndStartGuide ends the panel.
			mMatchTaskDict.Remove(TaskDataNow);
			PickTasks();
			BJDebug.LogCG(">>>>>Guide find Task count : " + mMatchTaskDict.Count);
			PickTaskDataAndStartGuide();
		}

		/// <summary>
		/// Also returns true for an id with no config entry, since no item matches.
		/// </summary>
		public bool IsGuideEnd(int GuideId)
		{
			foreach (var item in mGuideTaskConfigDict.Values)
			{
				if (item.id == GuideId && !item.isEnd)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Tells whether the current task's goal counts as met. Types other than show and loop
		/// guides, ended loop guides and unknown condition types return true.
		/// </summary>
		public bool LoopStatusCheck()
		{
			if (TaskDataNow.type == GuideController.TaskType.G_ShowGuide)
			{
				if (TaskDataNow.conditionType == "buildproduct")
				{
					return true;
				}
				if (TaskDataNow.conditionType == "rebuild")
				{
					List<Building> items = BuildingManager.Instance.GetBuildingsByConfigId(TaskDataNow.conditionContent.Get("configid").GetInt());
					// A rebuild show guide is met once every step is seen or the building count
					// equals "count".
					return TaskDataNow.arriveStep == TaskDataNow.GetStepList().Count || items.Count == TaskDataNow.conditionContent.Get("count").GetInt();
				}
				// Other show guides are met when arriveStep reaches the number of steps.
				return TaskDataNow.arriveStep ==TaskDataNow.GetStepList().Count;
			}
			if (TaskDataNow.type == GuideController.TaskType.G_Loop && !TaskDataNow.isEnd)
			{
				if (TaskDataNow.conditionType == "farmcollect")
				{
					// Met when no building of that config id is in the Finish state, that is,
					// nothing left to collect.
					List<Building> items = BuildingManager.Instance.GetProductState(TaskDataNow.conditionContent.Get("configid").GetInt(), ProductionState.Finish);
					return (items.Count == 0);
				}
				if (TaskDataNow.conditionType == "farmseed")
				{
					List<Building> items = BuildingManager.Instance.GetProductState(TaskDataNow.conditionContent.Get("configid").GetInt(), ProductionState.Idle);
					return (items.Count == 0);
				}
				if (TaskDataNow.conditionType == "build")
				{
					Dictionary<int, Building> dict = BuildingManager.Instance.GetBuildingDict();
					foreach (var item in dict.Values)
					{
                        if (item.config.Id == TaskDataNow.conditionContent.Get("configid").GetInt())
                        {
							return true;
                        }
					}

					return false;
				}
				if (TaskDataNow.conditionType == "buildproduct")
				{
					List<Building> items = BuildingManager.Instance.GetBuildingsByConfigId(TaskDataNow.conditionContent.Get("configid").GetInt());
                    // Only the first building of the config id is checked for a non-empty
                    // production queue.
                    return items.Count != 0 && ((ProductionBuildingData)items[0].data).ProduceQueue.Count != 0;
				}
				if (TaskDataNow.conditionType == "diamondcollect")
				{
					// Met once the inventory holds a nonzero amount of the "resId" item.
					return (KnapsackManager.Instance.GetItem(TaskDataNow.conditionContent.Get("resId").GetInt()).GetNum() != 0);
				}
				if (TaskDataNow.conditionType == "diamondbuild")
				{
					List<Building> items = BuildingManager.Instance.GetBuildingsByConfigId(TaskDataNow.conditionContent.Get("configid").GetInt());
					return (items != null && items.Count > 0 && items[0].data.CreateFlag);
				}
				if (TaskDataNow.conditionType == "closepanel")
				{
					// Met when no object named by configid exists in the scene.
					GameObject  targetPanel = GameObject.Find(TaskDataNow.conditionContent.Get("configid").GetString());
					return targetPanel == null;
				}
				if (TaskDataNow.conditionType == "functionguide")
				{
					GameObject  targetPanel = GameObject.Find(TaskDataNow.conditionContent.Get("configid").GetString());
					return TaskDataNow.GetStepList().Count == TaskDataNow.arriveStep || (targetPanel == null);
				}
				if (TaskDataNow.conditionType == "rebuild")
				{
					List<Building> items = BuildingManager.Instance.GetBuildingsByConfigId(TaskDataNow.conditionContent.Get("configid").GetInt());
					return items.Count == TaskDataNow.conditionContent.Get("count").GetInt();
				}
				if (TaskDataNow.conditionType == "farmSpeed")
				{
					// Met when no Full building of the config id still has a nonzero diamond cost
					// for its remaining CountDown.
					List<Building> items = BuildingManager.Instance.GetProductState(TaskDataNow.conditionContent.Get("configid").GetInt(), ProductionState.Full);
					List<Building> FullBuilding = new List<Building>();
                    foreach (var item in items)
                    {
						ProductionBuildingData produceData = (ProductionBuildingData)item.data;
                        int diamondCost = TimeCostManager.Instance.GetDiamondNumByTime(TimeCostType.Produce, produceData.CountDown);
                        if (diamondCost != 0)
                        {
							FullBuilding.Add(item);
                        }
                    }

					return FullBuilding.Count == 0;
						
				}
			}
			return true;
		}

		public void BuildFinish()
		{
			buildfinish = true;
		}

		public void TriggerGuide(string type)
		{
			// Only tasks waiting in mWaitTaskDict can be triggered, and only when Checkcondition
			// passes.
			if (!mWaitTaskDict.ContainsKey(type))
			{
				return;
			}
			if (!Checkcondition(mWaitTaskDict[type]))
			{
				return;
			}
			// Placed at the front of the match list and made current, then removed from the
			// waiting set and unsubscribed so it fires once.
			mMatchTaskDict.Insert(0, mWaitTaskDict[type]);
			TaskDataNow = mWaitTaskDict[type];
			mWaitTaskDict.Remove(type);
			EventNotificationCenter.GetInstance().RemoveListener<string>(type, TriggerGuide);
			PickTaskDataAndStartGuide();
		}

		public override void Clear()
		{
			// Removes the two listeners the constructor added.
			base.Clear();
			EventNotificationCenter.GetInstance().RemoveListener("build_init_finish", BuildFinish);
			EventNotificationCenter.GetInstance().RemoveListener("Guide_Manager_Init2", StartGuide);
		}

		private void OnProduceFinish(JsonValue json)
		{
			// For "speedproduct" the target config id is written into produceFinish; an empty
			// produceFinish stops here.
			if (TaskDataNow.conditionType.Equals("speedproduct"))
			{
				TaskDataNow.produceFinish = TaskDataNow.conditionContent.Get("configid").GetInt().ToString();
			}
			if (string.IsNullOrEmpty(TaskDataNow.produceFinish))
			{
				return;
			}
			List<Building> items = BuildingManager.Instance.GetBuildingsByConfigId(int.Parse(TaskDataNow.produceFinish));

			for (int i = 0; i < items.Count; i++)
			{
				if (((ProductionBuildingData)items[i].data).ProduceQueue.Count != 0)
				{
					ProductionBuildingData produceData = (ProductionBuildingData)items[i].data;
					// Each queued building's EndTime is zeroed and its timing recalculated and
					// restarted before its tip is shown.
					produceData.EndTime = 0;
					produceData.CalculateTime();
					produceData.StopTick();
					produceData.OnStart();
					produceData.build.ShowTip(true);
				}
			}
		}

		public bool CheckProduct()
		{
			List<Building> items = BuildingManager.Instance.GetProductState(TaskDataNow.conditionContent.Get("configid").GetInt(), ProductionState.Finish);

			return (items.Count != 0);
		}

		public void OpenPanel(GuideTaskData taskData)
		{
			// Type 1 opens profile creation; other values do nothing.
			var value = taskData.conditionContent.Get("type").GetInt();
			switch (value)
			{
				case 1:
					ProfileCreateController.Create();
					break;
			}
		}

		/// <summary>
		/// Re-arms a configured guide: sets its level, clears its end flag and progress, forces it
		/// to a show guide, then re-picks and starts. Returns false for an unknown id or when
		/// CheckGuide fails.
		/// </summary>
		public bool ActiveGuide(int guideId, int level)
		{
			if (mGuideTaskConfigDict.ContainsKey(guideId) && CheckGuide(mGuideTaskConfigDict[guideId].conditionType, mGuideTaskConfigDict[guideId]))
			{
				mGuideTaskConfigDict[guideId].level = level;
				mGuideTaskConfigDict[guideId].isEnd = false;
				mGuideTaskConfigDict[guideId].arriveStep = 0;
				mGuideTaskConfigDict[guideId].type = GuideController.TaskType.G_ShowGuide;
                PickTasks();
                PickTaskDataAndStartGuide();
				return true;
			}
			return false;			
		}
		
		public bool CanActiveGuide(int guideId)
		{
			// Indexes the dictionary directly, so an unknown id throws KeyNotFoundException,
			// unlike ActiveGuide.
			return CheckGuide(mGuideTaskConfigDict[guideId].conditionType, mGuideTaskConfigDict[guideId]);
		}

		/// <summary>
		/// Tells whether a guide is worth starting, mostly the opposite of LoopStatusCheck. The
		/// first two branches test the type argument, the rest test the passed task's
		/// conditionType; unknown types return false.
		/// </summary>
		public bool CheckGuide(string type, GuideTaskData TaskDataNow)
		{
			if (type == "farmcollect")
			{
				List<Building> items = BuildingManager.Instance.GetProductState(TaskDataNow.conditionContent.Get("configid").GetInt(), ProductionState.Finish);

				return (items.Count != 0);
			}
			if (type == "farmseed")
			{
				List<Building> items = BuildingManager.Instance.GetProductState(TaskDataNow.conditionContent.Get("configid").GetInt(), ProductionState.Idle);
				return (items.Count != 0);
			}
			if (TaskDataNow.conditionType == "buildproduct")
			{
				List<Building> items = BuildingManager.Instance.GetProductState(TaskDataNow.conditionContent.Get("configid").GetInt(), ProductionState.Idle);
                // Needs an Idle building with an empty queue that has its CreateFlag set; only the
                // first is checked.
                return items.Count != 0 && ((ProductionBuildingData)items[0].data).ProduceQueue.Count == 0 && items[0].data.CreateFlag;
			}
			if (TaskDataNow.conditionType == "build")
			{
				Dictionary<int, Building> dict = BuildingManager.Instance.GetBuildingDict();
				foreach (var item in dict.Values)
				{
					if (item.config.Id == TaskDataNow.conditionContent.Get("configid").GetInt())
					{
						// A build guide is pointless once any building of that config id exists.
						return false;
					}
				}

				return true;
			}
			if (TaskDataNow.conditionType == "rebuild")
			{
				List<Building> items = BuildingManager.Instance.GetBuildingsByConfigId(TaskDataNow.conditionContent.Get("configid").GetInt());
				// True while the building count differs from "count", e.g. 2 built of 3.
				return !(items.Count == TaskDataNow.conditionContent.Get("count").GetInt());
			}
			if (TaskDataNow.conditionType == "functionguide")
			{
				GameObject targetPanel = GameObject.Find(TaskDataNow.conditionContent.Get("configid").GetString());
				return TaskDataNow.GetStepList().Count == TaskDataNow.arriveStep || (targetPanel == null);
			}
			if (TaskDataNow.conditionType == "farmSpeed")
			{
				List<Building> items = BuildingManager.Instance.GetProductState(TaskDataNow.conditionContent.Get("configid").GetInt(), ProductionState.Full);
				List<Building> FullBuilding = new List<Building>();
				foreach (var item in items)
				{
					ProductionBuildingData produceData = (ProductionBuildingData)item.data;
					int diamondCost = TimeCostManager.Instance.GetDiamondNumByTime(TimeCostType.Produce, produceData.CountDown);
					if (diamondCost != 0)
					{
						FullBuilding.Add(item);
					}
				}


				// True when at least one Full building still has a nonzero diamond cost.
				return FullBuilding.Count != 0;
			}
			return false;
		}

		/// <summary>
		/// Gate for waiting panel guides in TriggerGuide. The two task-panel cases compare held
		/// item counts with the task's "goal"; unknown types return false, so the task keeps
		/// waiting.
		/// </summary>
		public bool Checkcondition(GuideTaskData taskData)
		{
			switch (taskData.conditionType)
			{
                case "tradeisland_guide":
                    {

                        return true;
                    }
                case "taskpanel_active_day_guide":
                    {
                        return KnapsackManager.Instance.GetItem (100008).GetNum() >= taskData.conditionContent.Get ("goal").GetInt();
                    }
				case "taskpanel_achieve_guide":
					{

						return KnapsackManager.Instance.GetItem (100009).GetNum() >= taskData.conditionContent.Get ("goal").GetInt();
					}


			}
			return false;
		}


		/// <summary>
		/// "build" returns the task's stored position. "rebuild" reads buildList entry keyed by
		/// count as a string, e.g. count 2 reads "2" and builds a vector from its x, y and z.
		/// Anything else gives Vector3.zero.
		/// </summary>
		public Vector3 GetBuildPos(string buildType, int count = 0)
		{
			if (buildType.Equals("build"))
			{
				return TaskDataNow.buildPos;
			}
			else if(buildType.Equals("rebuild"))
			{
				Vector3 list = Vector3.zero;
                if (!String.IsNullOrEmpty(TaskDataNow.buildList.ToString()))
	            {
	                JsonValue jsonPos = TaskDataNow.buildList.Get(count.ToString());
	                list = new Vector3(jsonPos.Get("x").GetFloat(), jsonPos.Get("y").GetFloat(), jsonPos.Get("z").GetFloat());
	                return list;
	            }	
			}
			return Vector3.zero;
		}
	}
}
