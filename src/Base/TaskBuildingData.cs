/*
 * Shows or hides the building's tip in response to task_notify broadcasts, and skips all of it in
 * visit mode.
 */
using UnityEngine;

namespace Base
{
    public class TaskBuildingData: BuildingData
    {
        private bool isAddNofity = false;
        /// <summary>
        /// Starts true, so a first notification with a positive value changes nothing and one with
        /// 0 hides the tip; afterwards the tip changes only when the value flips between positive
        /// and not.
        /// </summary>
        private bool lastStatus = true;

        public TaskBuildingData(Building b, BuildingInfo info):base(b, info)
        {
            if (GlobalConfig.isVisitModel)
            {
                return;
            }
            this.isAddNofity = true;
            EventNotificationCenter.GetInstance().AddListener<int>("task_notify", this.OnNotify);
            if (GameTaskManager.Instance != null)
            {
                GameTaskManager.Instance.CheckNotify();
            }
        }

        private void OnNotify(int value)
        {
            if (this.lastStatus == (value > 0))
            {
                return;
            }
            this.lastStatus = !this.lastStatus;
            this.build.ShowTip(this.lastStatus);
        }

        public override void Clear()
        {
            base.Clear();
            // The listener is removed only if the constructor added it.
            if (this.isAddNofity)
            {
                EventNotificationCenter.GetInstance().RemoveListener<int>("task_notify", this.OnNotify);
            }
        }
    }

}
