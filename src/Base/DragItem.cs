/*
 * DragItem is the base for draggable icons. Its drag listener sits on the "Icon" sprite. When a
 * drag starts, long press and camera dragging are suspended and resId goes to onDragStart. When
 * the drag ends, both are restored and onDragDropEnd fires. IconDragItem only swaps the sprite.
 * KnapDragItem shows a knapsack item or cost, sets resId from it, and shows a resource detail
 * popup while the icon is pressed.
 */
using UnityEngine;
using Basic;

namespace Base
{
    public abstract class DragItem : LMonoBehaviour
    {
        public SystemDelegate.IntDelegate onDragStart;

        public System.Action onDragDropEnd;

        protected UIDragDropItemListener dragListener;
        protected UISprite iconSpr;

        protected Vector3 resIconPos;
        protected int resId;

        protected DragItem(LSharpBehavior behavior) : base(behavior)
        {
            iconSpr = behavior.GetSprite("Icon");
            resIconPos = iconSpr.transform.localPosition;
            // The listener sits on the icon's object, so a drag moves the icon; ResetIcon puts it
            // back at resIconPos.
            dragListener = UIDragDropItemListener.Get(iconSpr.gameObject);
            dragListener.startDragging += OnDragStart;
            dragListener.onDragDropEnd += OnDragDropEnd;
            // Items start hidden until a caller activates them.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Write-only. Turns the icon's collider on or off, if it has one, to allow or block
        /// dragging.
        /// </summary>
        public bool DragEnable
        {
            set
            {
                if (iconSpr != null)
                {
                    var collider = iconSpr.GetComponent<Collider>();
                    if (collider != null)
                    {
                        collider.enabled = value;
                    }
                }
            }
        }

        public void StopDragging()
        {
            dragListener.StopDragging(iconSpr.gameObject);
        }

        public void ResetIcon()
        {
            iconSpr.transform.localPosition = resIconPos;
            iconSpr.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Matches the drag scale to the main UI's scale when that UI exists. It then suspends long
        /// press and camera dragging until OnDragDropEnd, and passes resId to listeners.
        /// </summary>
        protected virtual void OnDragStart()
        {
            if (MainUIController.Instance != null)
            {
                dragListener.Scale = MainUIController.Instance.ScaleValue;
            }
            BuildingManager.Instance.LongPressStatus = false;
            MultiTouch.Instance.cameraMove.DisableDragMove();
            if (onDragStart != null)
                onDragStart(resId);
        }

        /// <summary>
        /// Undoes OnDragStart: long press and camera dragging come back before onDragDropEnd runs.
        /// </summary>
        void OnDragDropEnd()
        {
            BuildingManager.Instance.LongPressStatus = true;
            MultiTouch.Instance.cameraMove.EnableDragMove();
            if (onDragDropEnd != null)
                onDragDropEnd();
        }
    }


    public class IconDragItem : DragItem
    {
        public IconDragItem(LSharpBehavior behavior) :
            base(behavior)
        {
        }

        /// <summary>
        /// Sets the sprite, resizes it to its native size unless perfect is false, and returns the
        /// icon to its rest position and scale.
        /// </summary>
        public void Refresh(string iconStr, bool perfect = true)
        {
            iconSpr.spriteName = iconStr;
            if (perfect)
            {
                iconSpr.MakePixelPerfect();
            }
            ResetIcon();
        }
    }

    public class KnapDragItem : DragItem
    {
        private KnapsackItemController knapCtrl;

        public KnapDragItem(LSharpBehavior behavior)
            : base(behavior)
        {
            var knapObj = mBehavior.GetCtrl("DragItem_Res");
            knapCtrl = LSharpHelper.GetLSharp<KnapsackItemController>(knapObj);
            // Pressing the icon shows the resource detail popup, and releasing it hides the popup.
            dragListener.onPress += OnIconPress;
        }

        public void Refresh(KnapsackItem costItem)
        {
            // resId is the value that onDragStart passes to listeners.
            resId = costItem.GetItemType();
            knapCtrl.RefreshCost(costItem, false);
            ResetIcon();
        }

        public void Refresh(int typeId)
        {
            resId = typeId;
            knapCtrl.Refresh(KnapsackManager.Instance.GetItem(typeId), false);
            ResetIcon();
        }

        protected override void OnDragStart()
        {
            base.OnDragStart();
            // Hides any detail popup that the press opened, once the press turns into a drag.
            ItemDetailController.Hide();
        }

        private void OnIconPress(bool status)
        {
            // These listed ids, and ids without a resources config, show no detail popup.
            if (resId == 0 || resId == 101 || resId == 102 || resId == 100003)
            {
                return;
            }
			if (ResourcesManager.Instance.GetResourcesConfigById(resId) == null)
			{
				return;
			}
            
            if (status)
            {
                ItemDetailController.ShowResDetail(gameObject, resId, ItemDetailController.ItemDetailType.Res);
            }
            else
            {
                ItemDetailController.Hide();
            }
        }

    }
}
