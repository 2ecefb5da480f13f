/*
 * Achievement tab of the task panel. RefreshTask asks GameTaskManager for the open achievement
 * tasks, sorts them, sizes the task grid and rebuilds idToIndex. It also re-inits the achievement
 * bar and counts claimable tasks for the badge. The grid calls OnInitializeTaskItem for each slot,
 * which binds a TaskDetailAchController to the config at that index.
 */
namespace Base
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class TaskAchPanelController : TaskBasePanelController
    {
        private AchProgBar achTaskPB;

        private List<AchTaskConfig> configList;


        public TaskAchPanelController(LSharpBehavior behavior) : base(behavior)
        {
            this.achTaskPB = LSharpHelper.GetLSharp<AchProgBar>(this.mBehavior.GetCtrl("TaskPB"));
            this.mBehavior.GetTextPair("Ach_Btn_Name").Replace("ach_btn_name");

            SetModel(2002);
            SetNpcCtrl(LanguageTool.GetText("ach_task_npc_talk"));
            this.RefreshTask();
            this.IsInit = true;
        }

        public override void RefreshTask()
        {
            this.configList = GameTaskManager.Instance.GetOpenAchTaskConfigs();
            // Comparison order: unclaimed before claimed, then completed before incomplete, then
            // GroupBy ascending, then ID ascending.
            this.configList.Sort(AchTaskSort);

            // configList is set before the resize because item initialisation reads it by index.
            this.taskGrid.Resize(this.configList.Count, true, true);
            this.achTaskPB.Init();

            // Rebuilt after the resize, so IsNew and GetOldPosition answer from the previous order
            // until this point.
            this.idToIndex.Clear();
            for (int i = 0; i < this.configList.Count; i++)
            {
                this.idToIndex.Add(this.configList[i].ID);
            }

            int notify = 0;
            foreach (TaskConfig config in this.configList)
            {
                if (config.IsCompleted() && !config.IsSatisfy())
                {
                    notify++;
                }
            }

            this.notifyLabel.text = notify.ToString();
            // A zero scale hides the badge when no task is claimable.
            this.notifyLabel.transform.localScale = notify > 0 ? Vector3.one : Vector3.zero;
        }

        protected static int AchTaskSort(AchTaskConfig x, AchTaskConfig y)
        {
            if (x == y)
            {
                return 0;
            }
            bool satisfiedX = x.IsSatisfy();
            bool satisfiedY = y.IsSatisfy();
            if (satisfiedX != satisfiedY)
            {
                // For example, a claimed task compared with an unclaimed one returns 1 and sorts
                // after it, whatever its progress or GroupBy.
                return satisfiedX ? 1 : -1;
            }
            bool completedX = x.IsCompleted();
            bool completedY = y.IsCompleted();
            if (completedX != completedY)
            {
                return completedX ? -1 : 1;
            }
            if (x.GroupBy != y.GroupBy)
            {
                return x.GroupBy - y.GroupBy;
            }
            return x.ID - y.ID;
        }

        protected override void OnInitializeTaskItem(GameObject obj, int index)
        {
            // Reuses the controller on a recycled grid item or attaches a new one the first time.
            if (obj.GetComponent<LSharpBehavior>() != null)
            {
                LSharpHelper.GetLSharp<TaskDetailAchController>(obj).Init(this, this.configList[index]);
            }
            else
            {
                ((TaskDetailAchController)LSharpHelper.AddLSharp<LSharpBehavior>(obj, "TaskDetailAchController", true).GetController()).Init(this, this.configList[index]);
            }
        }
    }
}
