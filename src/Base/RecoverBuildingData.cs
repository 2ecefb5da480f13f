/*
 * Runs an NPC model at a building while RecoverManager has data: the model walks in along
 * PathHead, stands idle with a tip for a random time, loops along PathCycle and stands again, and
 * walks out along PathTail once RecoverManager reports IsNull. The status field acts as the state
 * machine, and OnDataEvent, subscribed in the constructor and removed in Clear, is what switches
 * between showing and hiding. Tween OnComplete callbacks chain the steps, and UpdateModelLookAt
 * turns the model toward its direction of travel on each update.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Path;
using Holoville.HOTween.Core;

namespace Base
{
    public class RecoverBuildingData: BuildingData
    {
        private HOPath pathHead;
        private HOPath pathCycle;
        private HOPath pathTail;

        /// <summary>
        /// Hide, Come, Idle and Cycle are set by HideNpc, ShowNpc, _Idle and NpcCycle; OnEvent
        /// reads it to decide whether to react.
        /// </summary>
        public RecoverBuildingStatus status;

        public Transform ModelTrans { get; private set; }

        /// <summary>
        /// With SpeedBased tweens this is a movement speed rather than a duration, so a longer path
        /// takes longer to walk.
        /// </summary>
        private const float walkSpeed = 1f;
        private readonly Vector3 idleEuler = new Vector3(0, 180, 0);

        private Sequence seq;
        /// <summary>
        /// Position from the previous tween update, used to derive the heading.
        /// </summary>
        private Vector3 lastPosition;

        public RecoverBuildingData(Building b, BuildingInfo info):base(b, info)
        {
            this.pathHead = UIHelper.FindChildDeep(b.gameObject, "PathHead").GetComponent<HOPath>();
            this.pathCycle = UIHelper.FindChildDeep(b.gameObject, "PathCycle").GetComponent<HOPath>();
            this.pathTail = UIHelper.FindChildDeep(b.gameObject, "PathTail").GetComponent<HOPath>();

            this.ModelTrans = UIHelper.FindChildDeep(b.gameObject, "model_ani").transform;
            // The model starts hidden; the OnEvent call below shows it only if RecoverManager
            // already has data and status is Hide.
            this.ModelTrans.gameObject.SetActive(false);

            RecoverManager.Instance.OnDataEvent += OnEvent;
            MultiTouchItem mti = this.ModelTrans.gameObject.AddComponent<MultiTouchItem>();
            b.InitEventTrans(mti);
            this.OnEvent();
        }

        public override void Clear()
        {
            base.Clear();
            if(RecoverManager.Instance != null)
            {
                RecoverManager.Instance.OnDataEvent -= this.OnEvent;
            }
        }

        /// <summary>
        /// Status Come is not handled here, so an event during the walk-in is ignored; _Idle checks
        /// IsNull again after its wait and hides the model then.
        /// </summary>
        private void OnEvent()
        {
            //没有预约
            if(RecoverManager.Instance.IsNull && (this.status == RecoverBuildingStatus.Cycle || this.status == RecoverBuildingStatus.Idle))
            {
                this.HideNpc();
            }
            //有预约
            else if(!RecoverManager.Instance.IsNull && this.status == RecoverBuildingStatus.Hide)
            {
                ShowNpc();
            }
        }

        private void ShowNpc()
        { 
            this.status = RecoverBuildingStatus.Come;
            this.ModelTrans.gameObject.SetActive(true);
            this.ModelTrans.localPosition = pathHead.transform.localPosition;

            build.StopAnimation();
            build.PlayLoopAnimation("run");
            // When the end of PathHead is reached, StayAndTip starts the idle wait.
            HOTween.To(ModelTrans, walkSpeed,
                                 new TweenParms().Prop("localPosition", pathHead.MakePlugVector3Path(), pathHead.IsRelative)
                                 .Ease(EaseType.Linear).SpeedBased(true)
                                 .OnUpdate(UpdateModelLookAt)
                                 .OnComplete(StayAndTip));
        }

        private void NpcCycle()
        {
            this.status = RecoverBuildingStatus.Cycle;
            build.StopAnimation();
            build.PlayLoopAnimation("run");
            // The cycle tween is kept in seq so HideNpc can kill it mid-walk.
            this.seq = new Sequence();
            this.seq.Append(HOTween.To(ModelTrans, walkSpeed,
                                    new TweenParms().Prop("localPosition", pathCycle.MakePlugVector3Path(), pathCycle.IsRelative)
                                    .Ease(EaseType.Linear).SpeedBased(true)
                                    .OnUpdate(UpdateModelLookAt)
                                    .OnComplete(StayAndTip)));
            this.seq.PlayForward();
        }

        private void StayAndTip()
        { 
            // The wait runs as a coroutine on the building.
            build.StartCoroutine(this._Idle());
        }

        private IEnumerator _Idle()
        {
            this.status = RecoverBuildingStatus.Idle;
            build.tipCtrl.Show();
            build.StopAnimation();
            build.PlayLoopAnimation("idle");
            // The float Random.Range picks a wait between the manager's RecoverShowTimeMin and
            // RecoverShowTimeMax.
            yield return new WaitForSeconds(UnityEngine.Random.Range(RecoverManager.Instance.RecoverShowTimeMin, RecoverManager.Instance.RecoverShowTimeMax));
            // If the buyback ended during the wait, the trader leaves instead of cycling.
            if(RecoverManager.Instance.IsNull)
            {
                // Hides only if nothing changed the status during the wait, e.g. OnEvent already
                // having started HideNpc.
                if(this.status == RecoverBuildingStatus.Idle)
                {
                    this.HideNpc();
                }
                yield break;
            }
            build.tipCtrl.Hide(false);
            this.NpcCycle();
        }

        private void HideNpc()
        { 
            this.status = RecoverBuildingStatus.Hide;
            build.tipCtrl.Hide(false);
            if(this.seq != null)
            {
                this.seq.Kill();
            }
            // The model jumps to the start of PathTail before walking out and is deactivated when
            // that tween completes.
            this.ModelTrans.localPosition = pathTail.transform.localPosition;
 
            build.StopAnimation();
            build.PlayLoopAnimation("run");
            HOTween.To(ModelTrans, walkSpeed,
                                 new TweenParms().Prop("localPosition", pathTail.MakePlugVector3Path(), pathTail.IsRelative)
                                 .Ease(EaseType.Linear).SpeedBased(true)
                                 .OnUpdate(UpdateModelLookAt)
                                 .OnComplete(() => ModelTrans.gameObject.SetActive(false)));
        }

        private void UpdateModelLookAt()
        {
            if (ModelTrans == null) return;
            // Aims at position + (position - lastPosition), a point ahead along the last step:
            // moving from (0,0,0) to (1,0,0) looks at (2,0,0). The next line keeps only the yaw so
            // the model stays upright.
            ModelTrans.LookAt(ModelTrans.position * 2 - lastPosition);
            ModelTrans.localEulerAngles = new Vector3(0, ModelTrans.localEulerAngles.y, 0);
            lastPosition = ModelTrans.position;
        }
    }
}
