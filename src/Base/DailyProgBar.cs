/*
 * Draws the daily activity bar: a fill for today's daily points and one marker for each daily
 * reward box, placed along the bar by the box's point threshold. Init takes the box list once and
 * recomputes openPoint. Refresh then sets the label and fill, rebuilds the markers through
 * OnInitializeStepItem and places them with ResetStepPos. A marker's onSuccess callback calls
 * Refresh again.
 */
namespace Base
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class DailyProgBar : LMonoBehaviour
    {
        private UILabel valueLabel;
        private UIGridEx stepGrid;
        private UIProgressBar pb;

        /// <summary>
        /// Box configs shared with GameTaskManager.DailyBoxList; marker index i shows
        /// configList[i].
        /// </summary>
        private List<TaskRewardBoxConfig> configList;
        /// <summary>
        /// Points offered by all daily tasks unlocked at the current level, from GetDailyOpenPoint.
        /// </summary>
        private int openPoint;

        private bool isInit;


        public DailyProgBar(LSharpBehavior behavior) : base(behavior)
        {
            this.valueLabel = this.mBehavior.GetLabel("ValueLabel");
            this.stepGrid = this.mBehavior.GetCtrl("TaskPB_Step").GetComponent<UIGridEx>();
            this.stepGrid.onInitializeItem = new SystemDelegate.InitItemDelegate(this.OnInitializeStepItem);
            this.pb = this.mBehavior.GetCtrl("TaskPB_FG").GetComponent<UIProgressBar>();
        }

        /// <summary>
        /// A marker is white when its threshold is within openPoint and gray otherwise; the last
        /// marker is drawn at 0.6 scale.
        /// </summary>
        void OnInitializeStepItem(GameObject obj, int index)
        {
            TaskStepController step = LSharpHelper.GetLSharp<TaskStepController>(obj);
            step.Init(this.configList[index]);
            step.onSuccess = new SystemDelegate.VoidDelegate(Refresh);
            step.SetGetStatus();

            step.iconSpr.spriteName = GameTaskManager.Instance.IsBoxGot(configList[index]) ? "box_open" : "box";
            step.iconSpr.color = configList[index].Point <= openPoint ? Color.white : Color.gray;

            if (index == configList.Count - 1)
            {
                step.iconSpr.transform.localScale = Vector3.one * 0.6f;
            }
        }

        public void Init()
        {
            // The box list is fetched only once, but openPoint is recomputed on every call because
            // it depends on the player level.
            if (!isInit)
            {
                configList = GameTaskManager.Instance.DailyBoxList;
                isInit = true;
            }

            openPoint = GameTaskManager.Instance.GetDailyOpenPoint();

            Refresh();
        }

        /// <summary>
        /// Init must have run first, since Resize and ResetStepPos read configList.
        /// </summary>
        public void Refresh()
        {
            this.valueLabel.text = GameTaskManager.Instance.DailyPoint.ToString();
            // Fill fraction; for example, 45 of 120 points gives 0.375.
            this.pb.value = (float) GameTaskManager.Instance.DailyPoint /
                            (float) GameTaskManager.Instance.DailyPointMax;
            this.stepGrid.Resize(this.configList.Count, false, false);
            // The grid component is switched off so that ResetStepPos places the markers by hand.
            this.stepGrid.Grid.enabled = false;

            ResetStepPos();
        }

        private void ResetStepPos()
        {            
            int pointMax = GameTaskManager.Instance.DailyPointMax;
            float width = pb.foregroundWidget.width;

            for (int i = 0; i < configList.Count; i++)
            {
                // Example: width 400, pointMax 100 and a box Point of 25 give an offset of 0.75
                // and x -300; a box at pointMax sits at x 0.
                float offset = 1 - (float)configList[i].Point / (float)pointMax;
                stepGrid.GetItem(i).transform.localPosition = new Vector3(-width * offset, 0f);
            }
        }
    }
}
