/*
 * Shows one knapsack item as an icon with an xN count. Create instantiates the prefab under a
 * parent, and Refresh binds the item type. A click reports the type through onClick, a long press
 * shows the item's detail and releasing hides it. Knapsack count changes keep the number current
 * until OnDestroy unsubscribes.
 */
using UnityEngine;

namespace Base {
    public class ExchangeResItem : LMonoBehaviour {

        private const string GUI_PATH = "ExchangeResItem";
        /// <summary>
        /// Receives the item type on click; while null, clicks are ignored.
        /// </summary>
        public EventNotificationCenter.Callback<int> onClick = null;
        private UIButton btn;
        private int resId;
        private UISprite resSpr;
        private UILabel numLabel;

        public ExchangeResItem(LSharpBehavior behavior) : base(behavior) {
            btn = gameObject.GetComponent<UIButton>();
            resSpr = mBehavior.GetSprite("Spr");
            numLabel = mBehavior.GetLabel("Num");
            EventDelegate.Add(btn.onClick, OnClick);
            LongPressListener.Get(gameObject).onLongPress += OnLongPress;
            KnapsackManager.Instance.changeNumEvent += OnChange;
        }

        public override void OnDestroy() {
            KnapsackManager.Instance.changeNumEvent -= OnChange;
            base.OnDestroy();
        }

        public static ExchangeResItem Create(GameObject parent,KnapsackItem knap) {
            GameObject resObj = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
            UIHelper.ResetTransform(resObj, parent, true);
            ExchangeResItem item = LSharpHelper.GetLSharp<ExchangeResItem>(resObj);
            item.Refresh(knap);
            return item;
        }

        public void Refresh(KnapsackItem knap) {
            resId = knap.GetItemType();
            resSpr.spriteName = GlobalFormat.KnapsackItemFormat(resId);
            numLabel.text = "x" + KnapsackManager.Instance.GetItemNum(resId);

        }

        private void OnChange(int type) {
            // Reacts only to its own type, and only while the count label is enabled. When the
            // count reaches zero or below, the item hides itself and asks the enclosing UIGrid to
            // reposition so no gap is left.
            if (resId == type && numLabel.enabled) {
                int num = KnapsackManager.Instance.GetItemNum(resId);
                if (num <= 0) {
                    gameObject.SetActive(false);
                    NGUITools.FindInParents<UIGrid>(transform).repositionNow = true;
                } else {
                    numLabel.text = "x" + num;
                }
            }
        }

        private void OnClick() {
            if (onClick != null) {
                onClick(resId);
            }
        }
        private void OnLongPress(bool longPressed) {
            if (longPressed) {
                ItemDetailController.ShowResDetail(resSpr.gameObject, resId, ItemDetailController.ItemDetailType.Order);
            } else {
                ItemDetailController.Hide();
            }
        }
    }

}
