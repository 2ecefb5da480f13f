/*
 * Shared base for the task tabs. It wires the task grid to the overridable OnInitializeTaskItem,
 * sets up the NPC model and talk bubble, and keeps idToIndex, the task ids in the order of the
 * last refresh. IsNew and GetOldPosition answer from idToIndex, which lets task rows tell new
 * tasks from moved ones.
 */
namespace Base
{
    using System.Collections.Generic;
    using UnityEngine;

    public class TaskBasePanelController : LMonoBehaviour
    {
        protected UIGridEx taskGrid;
        protected UILabel notifyLabel;

        protected UIRoleController roleCtrl;
        /// <summary>
        /// Position i holds the id shown in grid slot i.
        /// </summary>
        protected List<int> idToIndex = new List<int>();

        public TaskBasePanelController(LSharpBehavior behavior) : base(behavior)
        {
            this.notifyLabel = this.mBehavior.GetLabel("Btn_Notify_Value");
            this.taskGrid = this.mBehavior.GetCtrl("Task_Grid").GetComponent<UIGridEx>();
            this.taskGrid.onInitializeItem = new SystemDelegate.InitItemDelegate(this.OnInitializeTaskItem);

            this.PointTrans = this.mBehavior.GetCtrl("TaskPB_Start").transform;
        }

        public bool IsInit { get; protected set; }
        public Transform PointTrans { get; protected set; }

        protected void SetModel(int roleId)
        {
            // Loads the NPC model and loops the "xiuxian" animation; a click plays the next queued
            // animation.
            this.roleCtrl = UIRoleController.GetModelCtrl(this.mBehavior.GetCtrl("Npc_Anchor"));
            roleCtrl.Init(roleId);
            roleCtrl.animList.Add("xiuxian");
            roleCtrl.onClickFinish = roleCtrl.PlayNextAnim;            
            roleCtrl.PlayLoopAnim("xiuxian");
        }

        protected void SetNpcCtrl(string content)
        {
            NpcTalkController talk = LSharpHelper.GetLSharp<NpcTalkController>(this.mBehavior.GetCtrl("Talk"));
            talk.Init(this);
            talk.SetContent(content);
        }

        protected virtual void OnInitializeTaskItem(GameObject obj, int index)
        {
        }

        /// <summary>
        /// Same ordering as AchTaskSort without the GroupBy step. Example: incomplete ids 7 and 3
        /// both unclaimed sort as 3, 7.
        /// </summary>
        protected static int TaskSort(TaskConfig x, TaskConfig y)
        {
            if (x == y)
            {
                return 0;
            }
            bool satisfiedX = x.IsSatisfy();
            bool satisfiedY = y.IsSatisfy();
            if (satisfiedX != satisfiedY)
            {
                return satisfiedX ? 1 : -1;
            }
            bool completedX = x.IsCompleted();
            bool completedY = y.IsCompleted();
            if (completedX != completedY)
            {
                return completedX ? -1 : 1;
            }
            return x.ID - y.ID;
        }

        public virtual void RefreshTask()
        {
        }

        public bool IsNew(int id)
        {
            // True when the id was not shown at the last refresh.
            return !this.idToIndex.Contains(id);
        }

        public Vector3 GetOldPosition(int id)
        {
            // Example: a cellWidth of 200 and slot 2 give x 400. An unknown id has index -1 and
            // gives x -200.
            return new Vector3(this.taskGrid.Grid.cellWidth * this.idToIndex.IndexOf(id), 0f);
        }
    }
}
