/*
 * Shows a warehouse resource icon with a count label and a fill bar for how full that resource's
 * storage is. Create loads the prefab, parents it and binds a warehouse id. Show activates the
 * item for five seconds through AutoHide and refreshes the display. Add re-reads the count and
 * capacity from WarehouseManager on every call.
 */
using UnityEngine;

namespace Base
{
    public class StoreItem : LMonoBehaviour
    {
        private const string GUI_PATH = "StoreItem";
        private const float TOTAL_TIME = 5f;

        private UISprite spr;
        private UISprite cdSpr;
        private int warehouseId;
        private Task task;
        private UILabel numLabel;
        private int currentCount;
        private AutoHide autoHide;
        private int mNum;
        private float count;

        public StoreItem(LSharpBehavior behavior)
            : base(behavior)
        {
            spr = mBehavior.GetSprite("Spr");
            cdSpr = mBehavior.GetSprite("CD");
            numLabel = mBehavior.GetLabel("NumLabel");
            gameObject.SetActive(false);

            autoHide = gameObject.AddComponent<AutoHide>();
            // Zero lifetime until Show sets TOTAL_TIME.
            autoHide.lifeTime_ = 0f;
            mNum = 0;
        }

        public static StoreItem Create(GameObject parent, int id)
        {
            GameObject obj = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
            UIHelper.ResetTransform(obj, parent, true);
            StoreItem item = LSharpHelper.GetLSharp<StoreItem>(obj);
            item.Refresh(id);
            return item;
        }

        private void Refresh(int Id)
        {
            warehouseId = Id;
            // The sprite name is the warehouse id as text, so each id needs a sprite of that name.
            spr.spriteName = Id.ToString();
            spr.MakePixelPerfect();
        }

        public void RecordCurrentCount()
        {
            currentCount = WarehouseManager.Instance.GetResCount(warehouseId);
        }

        public void Show()
        {
            gameObject.SetActive(true);
            autoHide.SetLifeTime(TOTAL_TIME);
            mNum = 0;
            Add(0);
        }

        public void Add(int num)
        {
            currentCount = WarehouseManager.Instance.GetResCount(warehouseId);
            float percent = (float)currentCount / (float)WarehouseManager.Instance.GetCurrentCapacity(warehouseId);
            numLabel.text = string.Format("{0}/{1}", currentCount, WarehouseManager.Instance.GetCurrentCapacity(warehouseId));
            // Maps the fill ratio into 0.08 to 0.92. A half-full store (30 of 60) gives 0.84 × 0.5
            // + 0.08 = 0.5, and an empty one gives 0.08.
            cdSpr.fillAmount = (0.92f - 0.08f) * percent + 0.08f;
        }
    }
}
