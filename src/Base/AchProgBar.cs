/*
 * Shows progress toward the next achievement reward box. Refresh reads the player's count of item
 * 100009, walks the box list in order to find the first box that is not both reached and claimed,
 * and fills the bar between the previous claimed threshold and that box's threshold. Init loads
 * the box list once and then refreshes. The end-box controller calls Refresh on success, so
 * claiming a box moves the bar on to the next one.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Base
{
    public class AchProgBar : LMonoBehaviour
    {
        private UILabel valueLabel;
        private TaskStepController endCtrl;
        private UIProgressBar pb;
        private List<TaskRewardBoxConfig> configList;

        private bool isInit = false;

        public AchProgBar(LSharpBehavior behavior)
            : base(behavior)
        {
            valueLabel = mBehavior.GetLabel("ValueLabel");
            endCtrl = mBehavior.GetCtrl("TaskPB_End").GetLSharp<TaskStepController>();
            // Hooking Refresh here lets a claim made through the end box redraw the label, end box
            // and bar at once.
            endCtrl.onSuccess = Refresh;
            pb = mBehavior.GetCtrl("TaskPB_FG").GetComponent<UIProgressBar>();
        }

        /// <summary>
        /// Grid item callback: the step item at a given index is set up with the box config at the
        /// same index in configList.
        /// </summary>
        private void OnInitializeStepItem(GameObject obj, int index)
        {
            obj.GetLSharp<TaskStepController>().Init(configList[index]);
        }

        public void Init()
        {
            // The box list is taken from the task manager only on the first call; later calls just
            // redraw.
            if (!isInit)
            {
                configList = GameTaskManager.Instance.AchBoxList;
                isInit = true;
            }

            Refresh();
        }

        public void Refresh()
        {
            int num = KnapsackManager.Instance.GetItemNum(100009);
            valueLabel.text = num.ToString();

            // Refresh needs Init to have set configList, and the list must hold at least one box,
            // because cur is dereferenced after the loop.
            TaskRewardBoxConfig cur = null;
            int preValue = 0;
            // Example: boxes at 10, 20 and 30, num 25, with the first two claimed: preValue
            // becomes 10 and then 20, the box at 30 fails and breaks, so cur is 30 and the bar is
            // (25-20)/(30-20) = 0.5. A reached but unclaimed box also stops the loop and becomes
            // cur.
            foreach (TaskRewardBoxConfig config in configList )
            {
                cur = config;
                if (num >= config.Point && GameTaskManager.Instance.IsBoxGot(config))
                    preValue = config.Point;
                else
                    break;
            }

            endCtrl.Init(cur);
            endCtrl.SetGetStatus();
            // If every box passes, cur is the last box and preValue equals its Point, so the
            // division is skipped and the bar is full.
            pb.value = cur.Point > preValue ? (num - preValue) / (float)(cur.Point - preValue) : 1f;
        }



    }
}
