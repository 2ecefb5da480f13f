/*
 * Popup listing the rewards of one task box. Set stores the box, sizes the item grid and the
 * background, shows the popup and moves it to the anchor. The grid then fills each slot through
 * OnInitializeItem. A box with a nonzero DropID gets one extra slot, drawn as a generic box icon.
 * Instance points at the live popup and is cleared in OnDestroy.
 */
using Basic;
namespace Base
{
    using UnityEngine;

    public class TaskBoxRewardController : LMonoBehaviour
    {
        public static TaskBoxRewardController Instance;
        private UISprite bg;

        private int count;

        private UIGridEx itemGrid;
        private TaskRewardBoxConfig boxConfig;


        public TaskBoxRewardController(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;

            this.bg = this.mBehavior.GetSprite("BG_1");
            this.itemGrid = this.mBehavior.GetChildComponent<UIGridEx>("Grid");
            this.itemGrid.onInitializeItem = new SystemDelegate.InitItemDelegate(this.OnInitializeItem);

            // The popup starts hidden until Set is called.
            Hide();
        }

        public override void OnDestroy()
        {
            Instance = null;
            base.OnDestroy();
        }

        private void OnInitializeItem(GameObject obj, int index)
        {
            KnapsackItemController item = LSharpHelper.GetLSharp<KnapsackItemController>(obj);

            // Every slot but the last shows a reward item. The last slot does too when there is no
            // drop, since count then equals the item count.
            if (index < this.count - 1 || boxConfig.DropID == 0)
            {
                item.format = "X{0}";
                item.Refresh(this.boxConfig.Reward.GetItems()[index], true);
                UIHelper.AdaptiveSprite(item.icon, 72, 72);
            }
            else
            {
                item.icon.spriteName = "box_task";
                item.numTxt.text = string.Empty;
                item.icon.MakePixelPerfect();
            }
        }

        public void Set(GameObject anchor, TaskRewardBoxConfig config)
        {
            this.boxConfig = config;
            // Example: three reward items and a nonzero DropID give 4 slots.
            this.count = this.boxConfig.Reward.GetItems().Count + (config.DropID == 0 ? 0 : 1);
            this.itemGrid.Resize(this.count, false, false);
            // Example: 4 slots with a cellWidth of 80 give a width of 360.
            this.bg.width = (int)this.itemGrid.Grid.cellWidth * this.count + 40;

            gameObject.SetActive(true);
            transform.position = anchor.transform.position;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
