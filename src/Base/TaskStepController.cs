/*
 * Controls one reward box button on a task points track. Init binds a TaskRewardBoxConfig and
 * computes once whether the box can be claimed. Clicking sends a claim request when it can be
 * claimed, and pressing shows a reward preview when it cannot. A successful claim shows the
 * rewards, marks the box as got and calls onSuccess. SetGetStatus reads GameTaskManager again to
 * update the icon tint and effect, apart from that cached flag.
 */
using System;
using UnityEngine;

namespace Base
{
    public class TaskStepController : LMonoBehaviour
    {
        public UISprite iconSpr;
        UILabel nameLabel;
        TaskRewardBoxConfig config;
        GameObject effect;
        GameObject TaskEndBtn;

        /// <summary>
        /// Invoked after a successful claim, once the box is marked as got.
        /// </summary>
        public SystemDelegate.VoidDelegate onSuccess;
        /// <summary>
        /// Cached by Init, so state changes in GameTaskManager reach it only when Init runs again.
        /// </summary>
        bool getEnable;

        public TaskStepController(LSharpBehavior behavior) : base(behavior)
        {
            iconSpr = mBehavior.GetSprite("Icon");
            nameLabel = mBehavior.GetLabel("NameLabel");
            effect = mBehavior.GetCtrl("Effect");
            TaskEndBtn = mBehavior.GetCtrl("TaskEndBtn");
            EventDelegate.Add(TaskEndBtn.GetComponent<UIButton>().onClick, OnBtnClick);
            UIEventListener.Get(TaskEndBtn).onPress += OnIconPress;
        }

        public void Init(TaskRewardBoxConfig config)
        {
            this.config = config;
            getEnable = GetEnable();

            iconSpr.spriteName = config.Icon;
            iconSpr.MakePixelPerfect();
            // Daily boxes show their point threshold as the label; other boxes use localized text
            // keyed by box ID, for example task_step_7.
            if (config.Type == TaskType.Daily_Task)
            {
                nameLabel.text = config.Point.ToString();
            }
            else
            {
                nameLabel.text = LanguageManager.GetInstance().GetText(string.Format("task_step_{0}", config.ID));
            }
        }

        /// <summary>
        /// Claimable only when the box is not already got and its completion condition holds.
        /// </summary>
        private bool GetEnable()
        {
            if (GameTaskManager.Instance.IsBoxGot(config))
                return false;

            if (!GameTaskManager.Instance.IsBoxCompleted(config))
                return false;

            return true;
        }

        void OnBtnClick()
        {
            if (!getEnable) return;

            // Achievement boxes send request 21304 through the delayed sender; daily boxes send
            // 21303 at once.
            var c = new SocketNetCommand(config.Type == TaskType.Ach_Task ? (short)21304 : (short)21303
                , OnSuccess, OnSendError);

            c.AddField("id", config.ID);

            if (config.Type == TaskType.Ach_Task)
                SocketDelayManager.Instance.SendDelay(c, false);
            else
                SocketManager.GetInstance().Send(c);
        }

        void OnSuccess(JsonValue json)
        {
            RewardListController.Create(RuleInfo<RewardInfo>.Create(json), RewardTitleType.Box);

            // The box is marked locally only after the server accepts, so a failed request leaves
            // it claimable.
            GameTaskManager.Instance.GetBox(config);

            if (onSuccess != null)
                onSuccess();
        }

        void OnSendError(JsonValue json)
        {
            int type = json.Get("sc").GetInt();
            if (type == 1804)//领取活跃奖励 活跃度不足错误
            {
                WeakTipController.Create(LanguageManager.GetInstance().GetText("err_active_not_enough"));
            }
            else if (type == 1805)//领取活跃奖励 宝箱已经领取错误
            {
                WeakTipController.Create(LanguageManager.GetInstance().GetText("err_active_box_is_got"));
            }
            else if (type == 1806)//领取成就积分  积分不足
            {
                WeakTipController.Create(LanguageManager.GetInstance().GetText("err_achievement_not_enough"));
            }
            else if (type == 1807)//领取成就积分     已经领取奖励
            {
                WeakTipController.Create(LanguageManager.GetInstance().GetText("err_achievement_box_is_got"));
            }
        }

        public void SetGetStatus()
        {
            bool isGot = GameTaskManager.Instance.IsBoxGot(config);
            bool isCompleted = GameTaskManager.Instance.IsBoxCompleted(config);
            iconSpr.color = isGot ? Color.gray : Color.white;
            // Got boxes are grayed, and the effect shows only for boxes that are completed but not
            // yet got.
            effect.SetActive(isCompleted && !isGot);
        }

        void OnIconPress(GameObject obj, bool status)
        {
            // A claimable box ignores presses so that the click claims it. Otherwise, holding the
            // button shows the box contents and releasing it hides them.
            if (getEnable) return;
            if (status)
            {
                TaskBoxRewardController.Instance.Set(gameObject, config);
            }
            else
            {
                TaskBoxRewardController.Instance.Hide();
            }
        }
    }
}
