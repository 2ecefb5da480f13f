/*
 * Plays the reward fly-out, where reward icons spring from an anchor and fly to their HUD
 * counters. The lazily created Instance takes a RewardInfo in Init, lists build items first and
 * other items after, and starts WaitForCreate. WaitForCreate spawns one icon or effect every 0.3
 * seconds. AddTween moves each icon along a short curve, then to the transform given by
 * RewardTweenTransController. The icon flagged as last destroys the root and fires onEnd when it
 * lands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Base;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using UnityEngine;
using Basic;

namespace Base
{
    public class TweenPanelController : LMonoBehaviour
    {
        private static TweenPanelController mInstance;
        private const string GUI_PATH = "TweenPanel";
        private const float Interval = 0.3f;
        private UIPanel panel;
        private KnapsackItemController knapCtrl;
        /// <summary>
        /// A scratch transform: AddTween writes each flight's destination into it and reads the
        /// position back.
        /// </summary>
        private Transform target;
        private SystemDelegate.VoidDelegate onComplete;
        private int buildCount;

        public TweenPanelController(LSharpBehavior behavior) : base(behavior)
        {
            panel = mBehavior.GetComponent<UIPanel>();
            knapCtrl = LSharpHelper.GetLSharp<KnapsackItemController>(mBehavior.GetCtrl("KnapItem"));
            target = mBehavior.GetCtrl("Follow").transform;
        }

        public static TweenPanelController Instance
        {
            get {
                if (mInstance == null) {
                    mInstance = Create();
                    UIHelper.ResetTransform(mInstance.gameObject, UIManager.GetInstance().anchor.gameObject, true);
                }
                return mInstance;
            }
        }

        private static TweenPanelController Create()
        {
            GameObject go = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
            return LSharpHelper.GetLSharp<TweenPanelController>(go);
        }
        /// <param name="anchor">出发点</param>
        public void Init(RewardInfo reward, Transform anchor, SystemDelegate.VoidDelegate callback = null)
        {
            TweenPanelModel model = new TweenPanelModel();
            this.onComplete = callback;
            UIManager.GetInstance().CreateTopLayer(transform);
            if (panel != null) {
                foreach (var sp in panel.GetComponentsInChildren<Renderer>(true)) {
                    sp.sortingOrder += panel.sortingOrder;
                }
            }
            // A fresh root follows the anchor. Every icon is a child of it, and destroying it ends
            // the run.
            GameObject go = NGUITools.AddChild(gameObject);
            go.AddComponent<FollowTarget>().Target = anchor;
            // RecordCount runs before any store counter receives Add from a landing icon.
            RewardTweenTransController.Instance.RecordCount();
            // buildCount marks where build items end in itemList; indexes below it are build
            // items.
            this.buildCount = reward.GetBuildItems().Count;
            model.buildCount = this.buildCount;
            model.root = go;
            model.itemList = new List<KnapsackItem>();
            model.itemList.AddRange(reward.GetBuildItems());
            model.itemList.AddRange(reward.GetItems());
            if (callback != null) {
                model.onEnd += new EventNotificationCenter.Callback(() => callback());
            }
            // Destinations are captured now, and AddTween uses them when a counter transform is
            // gone at spawn time. Through GetTweenTrans, RefreshPos also shows the store counter
            // for each stored resource.
            model.RefreshPos();
            StartCoroutine(WaitForCreate(model));
        }

        private void Callback()
        {
            if (onComplete != null) {
                onComplete();
            }
        }

        private IEnumerator WaitForCreate(TweenPanelModel model)
        {
            // lastIcon is the last non-build item with a count above zero, and its final icon
            // carries the end flag. It stays -1 when no icon will be spawned.
            int lastIcon = -1;
            for (int i = model.buildCount; i < model.itemList.Count; i++) {
                if (model.itemList[i].GetNum() > 0) {
                    lastIcon = i;
                }
            }
            while (model.index < model.itemList.Count) {
                // Stops quietly if the root or the icon template was destroyed; onEnd then never
                // fires.
                if (model.root == null || knapCtrl.gameObject == null) {
                    yield break;
                }
                if (model.index >= model.buildCount) {
                    // More than two units fly as one icon showing the full count. One or two units
                    // fly one icon per unit, one per interval. For a count of 2, the first pass
                    // spawns unit 0; the second spawns unit 1, sets end if this is lastIcon, and
                    // moves on.
                    if (model.itemList[model.index].GetNum() > 2) {
                        GameObject obj = NGUITools.AddChild(model.root, knapCtrl.gameObject);
                        obj.SetActive(true);
                        LSharpHelper.GetLSharp<KnapsackItemController>(obj).Refresh(model.itemList[model.index], false);
                        LSharpHelper.GetLSharp<KnapsackItemController>(obj).icon.MakePixelPerfect();
                        bool end = model.index == lastIcon;
                        this.AddTween(obj, model.itemList[model.index], end, model, model.targetPosList[model.index]);
                        model.index += 1;
                    } else {
                        // A count of 0 adds no icon and only advances the index; end is carried by
                        // the last item that spawns icons.
                        if (model.count < model.itemList[model.index].GetNum()) {
                            GameObject obj = NGUITools.AddChild(model.root, knapCtrl.gameObject);
                            obj.SetActive(true);
                            LSharpHelper.GetLSharp<KnapsackItemController>(obj).Refresh(model.itemList[model.index].GetItemType(), 1);
                            LSharpHelper.GetLSharp<KnapsackItemController>(obj).icon.MakePixelPerfect();
                            // End is set only on the final unit of the last item that spawns icons.
                            bool end = model.count + 1 >= model.itemList[model.index].GetNum() && model.index == lastIcon;
                            this.AddTween(obj, model.itemList[model.index], end, model, model.targetPosList[model.index]);
                            model.count++;
                        }
                        if (model.count >= model.itemList[model.index].GetNum()) {
                            model.count = 0;
                            model.index += 1;
                        }
                    }
                } else {
                    //建筑只飘建造脚印
                    HudItemController.Instance.CreateCollectBack(model.itemList[model.index].GetItemType(), model.root.transform.position);
                    model.index += 1;
                }
                yield return new WaitForSeconds(Interval);
            }
            // With no icon to carry the end flag, cleanup and onEnd happen here instead of in a
            // tween callback.
            if (lastIcon < 0 && model.root != null) {
                GameObject.DestroyImmediate(model.root);
                if (model.onEnd != null) {
                    model.onEnd();
                }
            }
        }

        private void AddTween(GameObject obj, KnapsackItem knap, bool end, TweenPanelModel model, Vector3 defaultPos)
        {
            // The destination is looked up at spawn time and may be null, for example when the
            // task panel is closed.
            Transform bTrans = RewardTweenTransController.Instance.GetTweenTrans(knap);
            string audioStr = GlobalFormat.GetAudioStr(knap);
            Sequence seq = new Sequence(new SequenceParms().OnComplete(() => {
                if (this.mBehavior == null || this.gameObject == null) {
                    return;
                }
                if (!string.IsNullOrEmpty(audioStr)) {
                    AudioManager.Instance.PlaySound(audioStr);
                }
                EffectHelper.Create("flyComplete", bTrans, 2f);
                GameObject.DestroyImmediate(obj);
                if (bTrans == null) {
                    return;
                }
                // Only a store item's counter holds a StoreItem; the coin, exp, diamond and task counters hold none.
                BaseBehavior beh = bTrans.GetComponent<BaseBehavior>();
                StoreItem sitem = beh == null ? null : beh.controllerInst_ as StoreItem;
                if (sitem != null) {
                    ResourcesConfig resCfg = ResourcesManager.Instance.GetResourcesConfigById(knap.GetItemType());
                    if (resCfg != null && resCfg.IsCanStore) {
                        sitem.Add(knap.GetNum());
                    } else {
                        sitem.Add(0);
                    }
                }
                // Every sequence lasts 0.5 + 0.8 seconds and they start in spawn order, so the
                // end-flagged icon, spawned last, lands last.
                if (end) {
                    GameObject.DestroyImmediate(model.root);
                    if (model.onEnd != null) {
                        model.onEnd();
                    }
                }
            }));
            TweenParms parms = new TweenParms();
            // The first leg, in root-local space, curves through the GetPoints path for this item
            // and unit.
            parms.Prop("localPosition", new PlugVector3Path(GetPoints(model.index, model.count), PathType.Curved));
            parms.Ease(EaseType.EaseInOutQuart);
            seq.Append(HOTween.To(obj.transform, 0.5f, parms));
            TweenParms tween = new TweenParms();
            //修复源头 Tween的target 因为策划改动 在进入joy时可能会被destroy【基于不可控制性 杜绝兼容写法 导致if太多】
            target.position = bTrans == null ? defaultPos : bTrans.position;
            // The second leg goes to the destination in world space with z forced to 0; the
            // fallback defaultPos comes from RefreshPos.
            Vector3 pos = new Vector3(target.position.x, target.position.y, 0);
            tween.Ease(EaseType.EaseInQuad).Prop("position", pos);
            seq.Append(HOTween.To(obj.transform, 0.8f, tween));
            seq.Play();
        }

        private Vector3[] GetPoints(int index, int count)
        {
            // The path starts below the root, passes through it, peaks at 40% of the sideways
            // offset and 50 up, and settles at the full offset 15 below. For index 3 and count 1,
            // the offset is -75, giving (0,-10), (0,0), (-30,50) and (-75,-15).
            Vector3[] ps = new Vector3[4];
            int offset = GetOffset(index, count);
            ps[0] = new Vector3(0, -10, 0);
            ps[1] = new Vector3(0, 0, 0);
            ps[2] = new Vector3(offset * 0.4f, 50, 0);
            ps[3] = new Vector3(offset, -15, 0);
            return ps;
        }

        private int GetOffset(int index, int count)
        {
            // Odd indexes spread left and even indexes right. Starting at 50, each earlier unit of
            // the same item pushes the icon 25 further.
            int dir = index % 2 == 1 ? -1 : 1;
            return (50 + count * 25) * dir;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Only the current singleton clears the static, so an older panel being destroyed
            // cannot null a newer one.
            if (mInstance == this) {
                mInstance = null;
            }
        }

        private class TweenPanelModel
        {
            /// <summary>
            /// index is the item being spawned, and count is the number of its units already
            /// spawned.
            /// </summary>
            public int index;
            public int count;
            public int buildCount;
            public GameObject root;
            public List<KnapsackItem> itemList;
            public List<Vector3> targetPosList = new List<Vector3>();
            public EventNotificationCenter.Callback onEnd;

            public void RefreshPos()
            {
                for (int i = 0; i < itemList.Count; i++) {
                    Transform target = RewardTweenTransController.Instance.GetTweenTrans(itemList[i]);
                    targetPosList.Add(target == null ? new Vector3(0, 10, 0) : target.position);
                }
            }
        }
    }
}
