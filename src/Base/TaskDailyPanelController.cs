/*
 * Daily tab of the task panel. RefreshTask fetches the open daily tasks, sorts them with TaskSort,
 * sizes the grid, re-inits the daily bar, rebuilds idToIndex and updates the claimable badge. A
 * level-up listener, registered in the constructor and removed in OnDestroy, refreshes the tab,
 * because which daily tasks are open depends on level.
 */
namespace Base
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class TaskDailyPanelController : TaskBasePanelController
    {
        private DailyProgBar dailyTaskPB;
        private List<DailyTaskConfig> configList;

        public TaskDailyPanelController(LSharpBehavior behavior) : base(behavior)
        {
            this.dailyTaskPB = LSharpHelper.GetLSharp<DailyProgBar>(this.mBehavior.GetCtrl("TaskPB"));
            this.mBehavior.GetTextPair("Daily_Btn_Name").Replace("daily_btn_name");            

            SetModel(2006);
            SetNpcCtrl(LanguageTool.GetText("active_task_npc_talk"));
            this.RefreshTask();
            this.IsInit = true;

            EventNotificationCenter.GetInstance().AddListener<int, int>("player_level_up", OnLevelUp);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            EventNotificationCenter.GetInstance().RemoveListener<int, int>("player_level_up", OnLevelUp);
        }

        private void OnLevelUp(int pre, int cur)
        {
            this.RefreshTask();
        }

        public override void RefreshTask()
        {
            this.configList = GameTaskManager.Instance.GetOpenDailyTaskConfigs();
            // Uses TaskSort, with no GroupBy step, so ties fall to ID.
            this.configList.Sort(TaskSort);

            // configList is assigned first because OnInitializeTaskItem reads it by index during
            // the resize.
            this.taskGrid.Resize(this.configList.Count, true, true);
            // Re-initialising the bar also recomputes its reachable points for the current level.
            this.dailyTaskPB.Init();

            this.idToIndex.Clear();
            for (int i = 0; i < this.configList.Count; i++)
            {
                this.idToIndex.Add(this.configList[i].ID);
            }

            // Counts only the open tasks in this tab, unlike GameTaskManager.CheckNotify, which
            // covers both kinds.
            int notify = 0;
            foreach (TaskConfig config in this.configList)
            {
                if (config.IsCompleted() && !config.IsSatisfy())
                {
                    notify++;
                }
            }

            this.notifyLabel.text = notify.ToString();
            this.notifyLabel.transform.localScale = notify > 0 ? Vector3.one : Vector3.zero;
        }        

        protected override void OnInitializeTaskItem(GameObject obj, int index)
        {
            // Reuses an existing controller on recycled items, otherwise attaches one.
            if (obj.GetComponent<LSharpBehavior>() != null)
            {
                LSharpHelper.GetLSharp<TaskDetailDailyController>(obj).Init(this, this.configList[index]);
            }
            else
            {
                ((TaskDetailDailyController)LSharpHelper.AddLSharp<LSharpBehavior>(obj, "TaskDetailDailyController", true).GetController()).Init(
                    this, this.configList[index]);
            }
        }
    }
}
