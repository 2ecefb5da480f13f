/*
 * One material requirement in the production panel: it shows a resource icon, its name and a
 * held/needed count, and turns presses, long presses and drags on the icon into callbacks. Create
 * instantiates the prefab and calls Refresh, which stores the ids and fills in the count. From
 * then on the count follows KnapsackManager through changeNumEvent until OnDestroy unsubscribes.
 * During a drag the owning panel makes the other items chase the dragged icon with Follow, and on
 * release it sends every item home with StopFollow. resSprAlpha stays in the home slot and gives
 * the position that StopFollow and ResetResSpr return resSpr to.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

namespace Base
{
    public class MaterialItem : LMonoBehaviour
    {
        private const string GUI_PATH = "MaterialItem";

        /// <summary>
        /// Raised when a drag of the icon begins; the panel uses it to make the other materials
        /// follow this one.
        /// </summary>
        public EventNotificationCenter.Callback<MaterialItem> onDragStart;
        public EventNotificationCenter.Callback<Vector3> onDrag;
        /// <summary>
        /// Receives the object the icon was dropped on, together with parentResId.
        /// </summary>
        public EventNotificationCenter.Callback<GameObject, int> onDragDropRelease;

        /// <summary>
        /// Config id of the resource this material is needed for, not of the material itself; it is
        /// handed back on drop.
        /// </summary>
        private int parentResId;
        private int resId;
        private int needNum;

        private UISprite resSpr;
        private UISprite arrowSpr;
        private BoxCollider resCollider;
        private UISprite resSprAlpha;
        private UITable resTable;
        private UILabel resName;
        private UILabel resNum;

        public MaterialItem(LSharpBehavior behavior)
            : base(behavior)
        {
            resSpr = behavior.GetSprite("ResSpr");
            resSprAlpha = behavior.GetSprite("ResSpr_Alpha");
            resCollider = resSpr.GetComponent<BoxCollider>();
            resTable = behavior.GetTabel("Table");
            resName = behavior.GetLabel("ResName");
            resNum = behavior.GetLabel("ResLabel");
            arrowSpr = behavior.GetSprite("Arrow");

            UIDragDropItemListener dragListener = UIDragDropItemListener.Get(resSpr.gameObject);
            dragListener.onPress = OnPress;
            dragListener.startDragging = OnDragStart;
            dragListener.onDrag = OnDrag;
            dragListener.onDragDropRelease = OnDragDropRelease;

            // KnapsackManager is a shared instance that keeps its handlers, so OnDestroy must
            // remove this one.
            KnapsackManager.Instance.changeNumEvent += OnChangeNum;

            LongPressListener.Get(resSpr.gameObject).onLongPress += OnLongPress;
        }

        static public MaterialItem Create(GameObject parent, KnapsackItem knapItem, int configId)
        {
            GameObject go = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
            UIHelper.ResetTransform(go, parent);
            MaterialItem item = go.GetLSharp<MaterialItem>();
            item.Refresh(knapItem, configId);
            return item;
        }

        public void Refresh(KnapsackItem knapItem, int configId)
        {
            parentResId = configId;
            resId = knapItem.GetItemType();
            needNum = knapItem.GetNum();

            // Both sprites show the same icon; the second copy marks the home slot while the first
            // is moved.
            resSpr.spriteName = resSprAlpha.spriteName = GlobalFormat.KnapsackItemFormat(resId);
            resSpr.MakePixelPerfect();
            resSprAlpha.MakePixelPerfect();

            resName.text = GlobalFormat.KnapsackItemName(resId);

            // Fills in the count at once instead of waiting for the next changeNumEvent.
            OnChangeNum(resId);
        }

        /// <summary>
        /// Changes to other item types are ignored. With 3 held and 5 needed the label reads "3/5"
        /// in the red outline style; at 5 or more it switches to the enough style.
        /// </summary>
        private void OnChangeNum(int type)
        {
            if (type == resId)
            {
                int num = KnapsackManager.Instance.GetItemNum(resId);
                resNum.text = string.Format("{0}/{1}", num, needNum);

                if (num < needNum)
                    UIHelper.FullStatus(resNum, ColorType.RedOutline);
                else
                    UIHelper.EnoughStatus(resNum);

                // The count text can change width, so the table is laid out again.
                resTable.Reposition();
            }
        }

        private Task followTask;

        /// <summary>
        /// Puts this icon under the target icon's parent so both share one coordinate space, and
        /// disables its collider so it takes no input while it is pulled along.
        /// </summary>
        public void Follow(MaterialItem target, float delay)
        {
            resSpr.transform.parent = target.resSpr.transform.parent;
            resCollider.enabled = false;
            followTask = CreateTask(FollowTask(target, delay));
            followTask.Start();
        }

        /// <summary>
        /// The loop never ends on its own; it runs until StopFollow stops the task. Each frame it
        /// moves the icon by a fraction Time.deltaTime * delay of the remaining distance. A delay
        /// of 10 at 60 frames per second closes about a sixth of the gap per frame, so larger
        /// values follow more tightly.
        /// </summary>
        private IEnumerator FollowTask(MaterialItem target, float delay)
        {
            resSprAlpha.enabled = true;

            while (true)
            {
                resSpr.transform.position = Vector3.Lerp(resSpr.transform.position, target.resSpr.transform.position, Time.deltaTime * delay);

                yield return null;
            }
        }

        /// <summary>
        /// With tween the icon flies back to the home slot in 0.1 s and End hides the placeholder.
        /// Without it the icon waits 0.3 s, shrinks to zero over 0.4 s, and ResetResSpr then
        /// restores it. followTask is null on an item that never followed, such as the dragged one.
        /// </summary>
        public void StopFollow(bool tween)
        {
            resCollider.enabled = true;
            if (followTask != null)
            {
                followTask.Stop();
            }

            // Undoes the reparenting done by Follow.
            resSpr.transform.parent = resSprAlpha.transform.parent;
            if (tween)
            {
                HOTween.To(resSpr.transform, 0.1f, new TweenParms().Prop("position", resSprAlpha.transform.position).Ease(EaseType.EaseInOutQuad).OnComplete(End)).Play();
            }
            else
            {
                HOTween.To(resSpr.transform, 0.4f, new TweenParms().Delay(0.3f).Prop("localScale", Vector3.zero).Ease(EaseType.EaseInOutQuad).OnComplete(ResetResSpr)).Play();
            }
        }

        /// <summary>
        /// Restores the scale and home position after the shrink, so the icon shows again in its
        /// slot.
        /// </summary>
        private void ResetResSpr()
        {
            resSpr.transform.localScale = Vector3.one;
            resSpr.transform.position = resSprAlpha.transform.position;
            resSprAlpha.enabled = false;
        }

        public void End()
        {
            resSprAlpha.enabled = false;
        }

        private void OnPress(bool isPressed)
        {
            arrowSpr.enabled = isPressed;
        }

        private void OnLongPress(bool longPressed)
        {
            if (longPressed)
            {
                ItemDetailController.ShowResDetail(resSpr.gameObject, resId, ItemDetailController.ItemDetailType.Order);
            }
            else
            {
                ItemDetailController.Hide();
            }
        }

        private void OnDragStart()
        {
            // Raises the icon one depth step so it draws above its neighbours while dragged;
            // OnDragDropRelease lowers it again.
            resSpr.depth++;
            resSprAlpha.enabled = true;
            if (onDragStart != null)
            {
                onDragStart(this);
            }
        }

        private void OnDrag()
        {
            if (onDrag != null)
            {
                onDrag(resSpr.transform.position);
            }
        }

        private void OnDragDropRelease(GameObject surface)
        {
            resSpr.depth--;
            if (onDragDropRelease != null)
            {
                onDragDropRelease(surface, parentResId);
            }
        }

        /// <summary>
        /// Removes the KnapsackManager handler and destroys the icon directly, because Follow may
        /// have moved it under another parent.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            KnapsackManager.Instance.changeNumEvent -= OnChangeNum;
            if (resSpr != null)
            {
                GameObject.DestroyImmediate(resSpr.gameObject);
            }
        }
    }
}
