/*
 * Specializes the task row for daily tasks. Refresh adds the type-based icon, the title and the
 * point reward. The claim button sends request 21302; on success it records the completion and
 * plays the base class's drop animation.
 */
using UnityEngine;

namespace Base
{
    public class TaskDetailDailyController : TaskDetailBaseController
    {
        public TaskDetailDailyController(LSharpBehavior behavior) : base(behavior)
        {

        }

        protected override void Refresh(TaskConfig config)
        {
            // The base Refresh runs first, so taskConfig is set before the lines below read it.
            base.Refresh(config);

            icon.spriteName = string.Format("active_task_{0}", (int)taskConfig.Info.TaskType);
            icon.MakePixelPerfect();
            nameLabel.text = config.Title;

            pointItem.Refresh(taskConfig.Reward.GetItem(100008), false);
            pointItem.normalColor = ColorType.Brown;
            UIHelper.SetLabelType(pointItem.nameTxt, ColorType.Blue, ColorType.WhiteNormal, UILabel.Effect.None);
            UIHelper.SetLabelType(pointItem.numTxt, ColorType.Blue, ColorType.WhiteNormal, UILabel.Effect.None);
        }

        protected override void OnGetBtnClick()
        {
            if (taskConfig == null)
                return;

            // The ID is copied into a local, so the success callback uses the ID from the time of
            // sending even if a later Refresh replaces taskConfig.
            int configId = taskConfig.ID;
            // Skips the request when this ID is already in the daily satisfied list, so a second
            // click cannot claim it twice.
            if (GameTaskManager.Instance.DailySatisfyList.Contains(configId))
                return;

            var c = new SocketNetCommand(21302, (json) =>
            {
                GameTaskManager.Instance.DailyTaskCompleted(configId, transform);
                PlayCompleteAnim();
            }, OnSendError);
            c.AddField("id", configId);
            SocketDelayManager.Instance.SendDelay(c, false);
        }
    }
}
