/*
 * Shows a festival notice button for the first running festival, updating on each
 * "active_tip_notify" event and removing the listener on destroy. A click opens the activity
 * window on that festival and brings the first building of type 16 into view.
 */
using UnityEngine;

namespace Base
{
    public class ActiveTipController:LMonoBehaviour
    {
        private int activeId;

        public ActiveTipController(LSharpBehavior behavior):base(behavior)
        {
            Debug.Log("   activeBh:" + mBehavior.gameObject.name);
            activeId = FestivalManager.Instance.GetFirstFestivalId();
            // Initial state comes from the manager's Tips flag before any event.
            CheckActive(activeId, FestivalManager.Instance.Tips);
            EventNotificationCenter.GetInstance().AddListener<int, bool>("active_tip_notify", CheckActive);
            EventDelegate.Add(mBehavior.GetComponent<UIButton>().onClick, OnBtnClick);
        }

        //释放
        public override void OnDestroy()
        {
            base.OnDestroy();
            EventNotificationCenter.GetInstance().RemoveListener<int, bool>("active_tip_notify", CheckActive);
        }

        //检查开启
        private void CheckActive(int type, bool state)
        {
            // The first running festival is taken anew at each notice; with none the tip hides.
            activeId = FestivalManager.Instance.GetFirstFestivalId();
            // Notices for other festivals are ignored, but with no festival running any notice
            // reaches the hide below.
            if (type != activeId && activeId != 0)
            {
                return;
            }

            state = state && activeId != 0;
            gameObject.SetActive(state);
            if(state)
            {
                mBehavior.GetComponent<Animation>().Play();
            }
        }

        //打开对应界面
        private void OnBtnClick()
        {
            var building = BuildingManager.Instance.GetBuildingsByType(16)[0];
            // Uses the id refreshed by the last notice, or the one from the constructor.
            ActivePanelController.Create(activeId);
            building.bd.KeepInScreen(building, new Vector3(300, 250, 0));
        }
    }
}
