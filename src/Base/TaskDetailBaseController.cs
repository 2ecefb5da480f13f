/*
 * Drives one task row in a task list. The constructor binds the row's widgets. Init fills them
 * from a TaskConfig through Refresh, and subclasses can override Refresh to add more. Refresh
 * picks one of three display states, sizes the reward grid and builds the description. Once the
 * parent panel is initialized, it also animates the row, either growing it in or sliding it from
 * its old slot. Claiming is left to subclasses through OnGetBtnClick, which can use OnSendError
 * for server errors and PlayCompleteAnim to drop a copy of the row before the parent rebuilds its
 * list.
 */
using Holoville.HOTween;
using UnityEngine;
using Basic;

namespace Base
{
    public class TaskDetailBaseController : LMonoBehaviour
    {
        /// <summary>
        /// Duration of each of the two steps in PlayDropAnim's sequence, so the whole drop takes
        /// 0.4.
        /// </summary>
        const float dropAnimTime = 0.2f;

        /// <summary>
        /// Duration of the grow-in and slide tweens that Refresh plays.
        /// </summary>
        const float animTime = 0.5f;

        /// <summary>
        /// Inner transform that the grow-in scales and that a claim hides by setting its scale to
        /// zero; the row's own transform is the one that slides.
        /// </summary>
        Transform animTrans;
        protected UISprite icon;
        protected GameObject fbIcon;
        protected LSharpBehavior ls;
        UILabel progressLabel;
        protected UILabel nameLabel;
        UILabel descLabel;
        UIGridEx rewardGrid;
        protected KnapsackItemController pointItem;
        GameObject getBtnObj;
        UIProgressBar progressBar;
        GameObject completedObj;
        /// <summary>
        /// Set by Refresh. OnInitializeRewardItem and OnSendError read it, so neither can work
        /// before the first Refresh.
        /// </summary>
        protected TaskConfig taskConfig;
        protected TaskBasePanelController parent;

        public TaskDetailBaseController(LSharpBehavior behavior) : base(behavior)
        {
            animTrans = mBehavior.GetCtrl("Anim").transform;
            icon = mBehavior.GetSprite("TaskIcon");
            fbIcon = mBehavior.GetCtrl("FbIcon");
            progressLabel = mBehavior.GetLabel("ProgressValue");
            nameLabel = mBehavior.GetLabel("Name");
            descLabel = mBehavior.GetLabel("Desc");
            UIHelper.SetBrownLabel(descLabel);

            rewardGrid = mBehavior.GetCtrl("RewardGrid").GetComponent<UIGridEx>();
            rewardGrid.onInitializeItem = OnInitializeRewardItem;
            pointItem = mBehavior.GetCtrl("Point").GetLSharp<KnapsackItemController>();
            pointItem.format = "+{0}";
            getBtnObj = mBehavior.GetCtrl("GetBtn");
            progressBar = mBehavior.GetChildComponent<UIProgressBar>("ProgressBar");
            completedObj = mBehavior.GetCtrl("Completed");
            EventDelegate.Add(getBtnObj.GetComponent<UIButton>().onClick, OnGetBtnClick);
            mBehavior.GetTextPair("Completed_Label").Replace("task_completed");

            UILabel getLabel = mBehavior.GetLabel("GetBtn_Label");
            getLabel.text = LanguageTool.GetText("task_get_reward");
            UIHelper.SetYellowBtnLabel(getLabel);
        }

        /// <summary>
        /// Called by the grid for each cell; index selects the reward item at that position in
        /// taskConfig's reward list.
        /// </summary>
        void OnInitializeRewardItem(GameObject obj, int index)
        {
            var ctrl = obj.GetLSharp<KnapsackItemController>();
            ctrl.Refresh(taskConfig.Reward.GetItems()[index], false);
            UIHelper.SetBrownLabel(ctrl.numTxt);
        }

        public void Init(TaskBasePanelController parent, TaskConfig config)
        {
            // Stops any tween still running on this row's transform, so a reused row does not keep
            // sliding toward an earlier slot while Refresh places it.
            HOTween.Kill(transform);
            this.parent = parent;
            Refresh(config);
        }

        protected virtual void Refresh(TaskConfig config)
        {
            fbIcon.SetActive(false);
            taskConfig = config;
            int curValue = taskConfig.GetCurValue();
            // Shows for example (3/10) for a current value of 3 and a target of 10.
            progressLabel.text = string.Format("({0}/{1})", curValue, taskConfig.Info.Value);

            // IsSatisfy is tested before IsCompleted, so when both hold the row shows the
            // completed marker and no claim button.
            if (taskConfig.IsSatisfy())
            {
                completedObj.SetActive(true);
                getBtnObj.SetActive(false);
                progressBar.gameObject.SetActive(false);
            }
            else if (taskConfig.IsCompleted())
            {
                // Completed but not satisfied: the claim button is shown and the progress bar is
                // hidden.
                UIHelper.EnoughStatus(progressLabel);
                completedObj.SetActive(false);
                getBtnObj.SetActive(true);
                progressBar.gameObject.SetActive(false);
            }
            else
            {
                UIHelper.FullStatus(progressLabel, ColorType.RedOutline);
                completedObj.SetActive(false);
                getBtnObj.SetActive(false);

                // Float division, so a current value of 3 against a target of 10 gives a bar value
                // of 0.3.
                float value = (float)curValue / taskConfig.Info.Value;
                progressBar.gameObject.SetActive(true);
                progressBar.value = value;
            }

            // The grid gets one cell fewer than the reward item count; each cell is filled through
            // OnInitializeRewardItem.
            rewardGrid.Resize(config.Reward.GetItems().Count - 1, false, false);
            // Build-count tasks turn Info.Key into a building name through GetBuildName; every
            // other type treats the same key as a knapsack item.
            var key = taskConfig.Info.TaskType == TaskRequestType.BuildCount ? GetBuildName(taskConfig.Info.Key) : GlobalFormat.KnapsackItemName(taskConfig.Info.Key);
            // The description text is looked up by task type number, for example task_3_desc for
            // type value 3, with the target value as {0} and the name as {1}.
            descLabel.text = string.Format(LanguageTool.GetText("task_" + (int)taskConfig.Info.TaskType + "_desc"), taskConfig.Info.Value, key);

            // Until the parent panel reports it is initialized, the row shows its final state
            // without any animation.
            if (!parent.IsInit) return;

            HOTween.Kill(transform);
            HOTween.Kill(animTrans);
            bool isNew = parent.IsNew(config.ID);

            // New rows grow from 0.1 to full scale. Known rows keep full scale and slide from the
            // slot the parent recorded for this ID to the slot the layout gave them.
            if (isNew)
            {
                animTrans.localScale = Vector3.one * 0.1f;
                HOTween.To(animTrans, animTime, new TweenParms()
                    .Prop("localScale", Vector3.one)
                    .Ease(EaseType.EaseOutSine));
            }
            else
            {
                animTrans.localScale = Vector3.one;

                var targetPos = transform.localPosition;
                // The row is moved back to its recorded old position first, and the tween starts
                // only when that differs from the target.
                transform.localPosition = parent.GetOldPosition(config.ID);
                if (targetPos != transform.localPosition)
                    HOTween.To(transform, animTime, new TweenParms().Prop("localPosition", targetPos).Ease(EaseType.EaseOutSine));
            }
        }

        protected virtual void OnGetBtnClick()
        {
        }

        /// <summary>
        /// Reads the sc code from the error reply. Code 1803 also records the task as done locally
        /// and rebuilds the parent list; codes not listed show nothing.
        /// </summary>
        protected void OnSendError(JsonValue json)
        {
            var type = json.Get("sc").GetInt();
            if (type == 1801)
            {
                WeakTipController.Create(LanguageTool.GetText("err_task_not_completed"));
            }
            else if (type == 1802)
            {
                WeakTipController.Create(LanguageTool.GetText("err_task_not_completed"));
            }
            else if (type == 1803)
            {
                WeakTipController.Create(LanguageTool.GetText("error_active_task_is_got"));
                GameTaskManager.Instance.DailyTaskCompleted(taskConfig.ID, this.transform);
                parent.RefreshTask();
            }
        }


        /// <summary>
        /// Keys under 1000 are formatted as building types and others as building map widgets; the
        /// result is a language key resolved to display text.
        /// </summary>
        static string GetBuildName(int key)
        {
            string name = key < 1000 ? GlobalFormat.BuildingTypeFormat(key) : GlobalFormat.MapWidgetFormat(MapWidgetType.Building, key);
            return LanguageManager.GetInstance().GetText(name);
        }

        /// <summary>
        /// Puts a one-unit mask over the panel and spawns a copy of this row at the same world
        /// position under the parent. It then hides this row's content by scaling animTrans to zero
        /// and lets the copy play the drop. When the drop ends, the parent rebuilds its list and
        /// the copy is destroyed.
        /// </summary>
        protected void PlayCompleteAnim()
        {
            TaskPanelController.Instance.CreateMask(1);

            //新增复制
            var copyObj = NGUITools.AddChild(parent.gameObject, gameObject);
            copyObj.transform.position = transform.position;
            // ctrl belongs to the copy, so the PlayDropAnim call below moves the copy and not this
            // row.
            var ctrl = copyObj.GetLSharp<TaskDetailBaseController>();

            animTrans.localScale = Vector3.zero;
            ctrl.PlayDropAnim(() =>
            {
                // Unity's overloaded == also treats destroyed objects as null, so the callback
                // does nothing if the panel or the copy is already gone.
                if (parent == null || copyObj == null) return;

                parent.RefreshTask();
                GameObject.Destroy(copyObj);
            });
        }

        /// <summary>
        /// Runs two steps in order, each dropAnimTime long: it fades the claim button sprite to
        /// transparent, then moves the row 484 units down. onComplete runs when the move ends.
        /// </summary>
        void PlayDropAnim(SystemDelegate.VoidDelegate onComplete)
        {
            var seq = new Sequence();

            seq.Append(HOTween.To(getBtnObj.GetComponent<UISprite>(), dropAnimTime, new TweenParms().Prop("color", new Color(1, 1, 1, 0))));
            seq.Append(HOTween.To(transform, dropAnimTime, new TweenParms()
               .Prop("localPosition", transform.localPosition + new Vector3(0, -484))
               .OnComplete(() =>
               {
                   onComplete();
               })));

            seq.Play();
        }
    }
}
