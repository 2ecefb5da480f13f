/*
 * Keeps a list of hit targets announced through the "ui_hit_event" notification. It shows one of
 * them as a clickable icon that slides in while the list is non-empty and slides out when it
 * empties. UIHitData carries a target object, a type, an id, a click callback and a Sort count.
 * Each list change and each icon click drops destroyed targets, re-sorts so the least-clicked
 * entry comes first, shows that entry and raises ActiveEvent with whether anything is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

namespace Base
{
    public class UIHitData
    {
        /// <summary>
        /// Number of times this entry's icon has been clicked; lower counts sort first.
        /// </summary>
        public int Sort;

        public UIHitData(UIHitType type, int id, GameObject target, SystemDelegate.VoidDelegate onClick)
        {
            this.Type = type;
            this.ID = id;
            this.Target = target;
            this.OnBtnClick = onClick;
        }

        public UIHitType Type { get; private set; }

        public int ID { get; private set; }

        public GameObject Target { get; private set; }

        public SystemDelegate.VoidDelegate OnBtnClick { get; private set; }
    }

    public class UIHitController : LMonoBehaviour
    {
        public SystemDelegate.BoolDelegate ActiveEvent;

        private List<UIHitData> dataList = new List<UIHitData>();
        private UIHitData curData = null;
        private Transform itemTrans;
        private UISprite icon;
        private UILabel nameLabel;

        public UIHitController(LSharpBehavior behavior)
            : base(behavior)
        {
            itemTrans = mBehavior.GetCtrl("HitItem").transform;
            icon = mBehavior.GetSprite("Icon");
            nameLabel = mBehavior.GetLabel("NameLabel");
            UIHelper.SetBrownLabel(nameLabel);
            EventDelegate.Add(mBehavior.GetBtn("HitItem").onClick, OnIconClick);
            // Subscribed here and removed in OnDestroy, so the notification center stops calling
            // this controller once it is destroyed.
            EventNotificationCenter.GetInstance().AddListener<UIHitData, bool>("ui_hit_event", OnHitEvent);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            EventNotificationCenter.GetInstance().RemoveListener<UIHitData, bool>("ui_hit_event", OnHitEvent);
        }

        private void Refresh()
        {
            // The sprite name is the type and id joined by an underscore and lowercased; a type
            // named X with id 3 gives "x_3".
            icon.spriteName = string.Format("{0}_{1}", curData.Type, curData.ID).ToLower();
            icon.MakePixelPerfect();
            nameLabel.text = LanguageTool.GetText(string.Format("hit_{0}_name", curData.Type));
        }

        private void OnIconClick()
        {
            if (MultiTouch.Instance != null && MultiTouch.Instance.cameraMove != null)
            {
                MultiTouch.Instance.cameraMove.StopCameraMove();
            }

            // Incrementing before re-sorting moves the clicked entry behind entries clicked fewer
            // times, so repeated clicks cycle through the targets.
            curData.Sort++;
            curData.OnBtnClick();
            DataListSort();
        }

        private void DataListSort()
        {
            // Unity's == treats destroyed objects as null, so entries whose target was destroyed
            // are dropped here.
            dataList.RemoveAll(x => x.Target == null);
            if (dataList.Count > 0)
            {
                // Sorts by ascending Sort count, then by ascending type value. With A at 1 click
                // and B at 0, B shows; at equal counts the lower type wins.
                dataList.Sort((x, y) =>
                {
                    if (x.Sort != y.Sort)
                    {
                        return x.Sort - y.Sort;
                    }

                    return x.Type - y.Type;
                });

                curData = dataList[0];
                Refresh();
            }
            else
            {
                curData = null;
            }
            PlayActive(curData != null);
        }

        public void OnHitEvent(UIHitData data, bool active)
        {
            // 拜访模式下取消该事件逻辑
            if (GlobalConfig.isVisitModel)
            {
                return;
            }
            // Entries are matched by target object. A second activation for the same target is
            // ignored, and a removal drops whichever entry holds that target.
            var hitData = dataList.Find(d => d.Target == data.Target);
            if (active)
            {
                if (hitData != null)
                {
                    return;
                }
                dataList.Add(data);
            }
            else
            {
                if (hitData == null)
                {
                    return;
                }
                dataList.Remove(hitData);
            }
            DataListSort();
        }

        private void PlayActive(bool active)
        {
            // Kills any running tween on the item so a new slide does not compete with an
            // unfinished one.
            HOTween.Kill(itemTrans);
            // Slides to x 0 when shown and x -200 when hidden, over 0.2 seconds.
            HOTween.To(itemTrans, 0.2f, new Holoville.HOTween.TweenParms()
                .Prop("localPosition", new Vector3(active ? 0 : -200, 0, 0))
                .Ease(Holoville.HOTween.EaseType.EaseOutBack));

            if (ActiveEvent != null)
            {
                ActiveEvent(active);
            }
        }
    }
}
