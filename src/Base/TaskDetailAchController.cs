/*
 * Row for one achievement task. Refresh shows either the BindFaceBook icon or a sprite chosen by
 * the request type, plus the title and the item 100009 reward. The get button sends a claim
 * request, and on reply records the claim in GameTaskManager and plays the completion animation.
 */
namespace Base
{
    using System;

    public class TaskDetailAchController : TaskDetailBaseController
    {
        public TaskDetailAchController(LSharpBehavior behavior) : base(behavior)
        {
        }

        protected override void Refresh(TaskConfig config)
        {
            base.Refresh(config);

            if (taskConfig.Info.TaskType == TaskRequestType.BindFaceBook)
            {
                this.fbIcon.SetActive(true);
                this.icon.gameObject.SetActive(false);
            }
            else
            {
                this.fbIcon.SetActive(false);
                this.icon.gameObject.SetActive(true);
                // Example: request type value 5 selects "ach_task_5".
                this.icon.spriteName = string.Format("ach_task_{0}", (int) taskConfig.Info.TaskType);
                this.icon.MakePixelPerfect();
            }

            this.nameLabel.text = config.Title;
            this.pointItem.Refresh(this.taskConfig.Reward.GetItem(100009), false);

            UIHelper.SetLabelType(this.pointItem.nameTxt, ColorType.Blue, ColorType.WhiteNormal, UILabel.Effect.None);
            UIHelper.SetLabelType(this.pointItem.numTxt, ColorType.Blue, ColorType.WhiteNormal, UILabel.Effect.None);
        }

        protected override void OnGetBtnClick()
        {
            // Ignores clicks before a config is bound, and clicks on tasks already claimed.
            if (taskConfig == null)
            {
                return;
            }
            // The id is copied so the reply callback claims the task that was clicked, even if the
            // row is rebound before the reply arrives.
            int configId = taskConfig.ID;
            if (GameTaskManager.Instance.AchSatisfyList.Contains(configId))
            {
                return;
            }

            SocketNetCommand netCommand = new SocketNetCommand(21301, (json) => {
                GameTaskManager.Instance.AchTaskCompleted(configId, this.transform);
                this.PlayCompleteAnim();
            },OnSendError);
            netCommand.AddField("id",configId);
            SocketDelayManager.Instance.SendDelay(netCommand, false);
        }
    }
}
