/*
 * Root of the task panel. Create loads it by name, and the static Instance points to it while it
 * exists. It holds the achievement and daily sub-panels and exposes each one's point transform.
 * CreateMask places an auto-destroying mask over this panel for a given time. The daily panel is
 * refreshed on GameTaskManager's day-change event, and the handler is unsubscribed on destroy.
 */
using UnityEngine;

namespace Base
{
    public class TaskPanelController : LMonoBehaviour
    {
        const string GUI_PATH = "TaskPanel";
        public static TaskPanelController Instance;

        TaskAchPanelController achCtrl;
        TaskDailyPanelController dailyCtrl;

        public TaskPanelController(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;

            achCtrl = mBehavior.GetCtrl("AchTask").GetLSharp<TaskAchPanelController>();
            dailyCtrl = mBehavior.GetCtrl("DailyTask").GetLSharp<TaskDailyPanelController>();

            GameTaskManager.Instance.OnAcrossDay += OnAcrossDay;
        }

        public static void Create()
        {
            AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
        }

        public Transform AchTrans { get { return achCtrl.PointTrans; } }

        public Transform DailyTrans { get { return dailyCtrl.PointTrans; } }

        public override void OnDestroy()
        {
            base.OnDestroy();
            Instance = null;
            // Guarded so that destroying the panel still works after the task manager is gone.
            if (GameTaskManager.Instance != null)
                GameTaskManager.Instance.OnAcrossDay -= OnAcrossDay;
        }


        public void CreateMask(float time)
        {
            AutoDestroyMask.Create(this.GetComponent<UIPanel>(), time, true);
        }

        void OnAcrossDay()
        {
            dailyCtrl.RefreshTask();
        }
    }
}
