/*
 * Keeps the 3D model on a trade-port building in step with the port's state: Add attaches this
 * behaviour to the building and Init subscribes ShowState to the port's state changes. ShowState
 * shows the buoy while there is no ship, the construction model while a ship is built, and the
 * finished ship otherwise. On Trading it plays a round voyage: GoToSea sails the ship out, and its
 * tween's completion calls ComeBack, which brings it home and clears IsPlaying.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

namespace Base
{
    public class TradePortModel : LMonoBehaviour
    {
        /// <summary>
        /// Length in seconds of each voyage leg, so the round trip takes 40 s.
        /// </summary>
        const float SHIP_ANIMAION_DURATION = 20f;

        /// <summary>
        /// True from StartTrading until the return tween completes; ShowState checks it so another
        /// Trading notification does not restart a voyage under way.
        /// </summary>
        public bool IsPlaying { get; private set; }

        TradePortBuildingData data;

        ShipModelController shipCtrl;
        GameObject buoy;

        /// <summary>
        /// Voyage end point, set to (0, 0, -80) in Init; it is the anchor's local position target
        /// and, through shipCtrl.transform.TransformPoint, the point the ship turns to face.
        /// </summary>
        Vector3 tradePos;

        BoxCollider boxCollider;
        Vector3 rawBoxColliderCenter;
        Vector3 rawBoxColliderSize;

        public TradePortModel(LSharpBehavior behavior) : base(behavior)
        {
            shipCtrl = ShipModelController.Create(mBehavior.GetCtrl("ShipAnchor"), false);
            buoy= mBehavior.GetCtrl("model_ani");
        }

        public static TradePortModel Add(TradePortBuildingData tData)
        {
            var lsharp = LSharpHelper.AddLSharp<LSharpBehavior>(tData.build.gameObject, "TradePortModel");
            TradePortModel ctrl = (TradePortModel)lsharp.GetController();
            ctrl.Init(tData);
            return ctrl;
        }

        void Init(TradePortBuildingData tData)
        {
            data = tData;

            tradePos = new Vector3(0,0,-80.0f);

            // Unsubscribed in OnDestroy. ShowState is called directly for the current state,
            // because the event reports only later changes.
            data.OnStateChange += OnStateChange;
            ShowState(data.CurrentState);
            // The HUD tip appears after a 3 s delay, and is skipped when there is no
            // HudItemController or in visit mode.
            StartCoroutine(CreateTip());

            //Resize collider
            var collider = this.GetComponent<BoxCollider>();
            // The collider is set to a flat 6 by 6 footprint, 0.5 high.
            collider.size = new Vector3(6, 0.5f, 6);
        }

        public override void OnDestroy()
        {
            data.OnStateChange -= OnStateChange;
        }

        IEnumerator CreateTip()
        {
            yield return new WaitForSeconds(3);
            if(HudItemController.Instance != null && !GlobalConfig.isVisitModel)
            {
                var tipObj = HudItemController.Instance.Create(data.build.TopAnchor, HUDItemType.TradePort);
                var ctrl = LSharpHelper.GetLSharp<TradeTipController>(tipObj);
                ctrl.Init(data);
            }
                
        }

        void OnStateChange(TradePortState pre, TradePortState cur)
        {
            ShowState(cur);
        }

        void ShowState(TradePortState state)
        {
            var temp = shipCtrl;

            switch (state)
            {
                case TradePortState.Closed:
                case TradePortState.Locked:
                case TradePortState.Free:
                    buoy.SetActive(true);
                    shipCtrl.Hide();
                    break;
                // While a ship is being built the construction model replaces the buoy and the
                // building's create-ship effect is shown; the ready states below hide that effect
                // again.
                case TradePortState.CreateShip:
                    buoy.SetActive(false);
                    shipCtrl.CreateConstruct(data.ShipInfo.ShipId);
                    shipCtrl.ShipAnchor.transform.localEulerAngles = new Vector3(0, 180f, 0);
                    ((TradePortEffect)data.build.effect).ShowCreateShipEffect();
                    break;
                case TradePortState.Trash:
                case TradePortState.RefreshTradeOrder:
                case TradePortState.Standby:
                    buoy.SetActive(false);
                    temp.CreateShip(data.ShipInfo.ShipId);
                    ((TradePortEffect)data.build.effect).HideCreateShipEffect();
                    shipCtrl.ShipAnchor.transform.localEulerAngles = new Vector3(0, 180f, 0);
                    break;
                case TradePortState.Trading:
                    buoy.SetActive(false);
                    shipCtrl.CreateShip(data.ShipInfo.ShipId);
                    shipCtrl.ShipAnchor.transform.localEulerAngles = new Vector3(0, 180f, 0);
                    if (!IsPlaying)
                        StartTrading();
                    break;
            }
        }

        public void StartTrading()
        {
            IsPlaying = true;
            GoToSea();
        }

        void GoToSea()
        {
            Transform target = shipCtrl.ShipAnchor.transform;

            AudioManager.Instance.PlaySound("ship_voyage", target.gameObject, true);

            // The ship first turns to face the end point, then accelerates towards it (ease in)
            // while the "run" animation and looping voyage sound play.
            target.LookAt(shipCtrl.transform.TransformPoint(tradePos));
            HOTween.To(target, SHIP_ANIMAION_DURATION, new TweenParms()
                .Prop("localPosition", tradePos)
                .Ease(EaseType.EaseInQuad)
                .OnComplete(ComeBack)).Play();

            shipCtrl.PlayAnimation("run");
        }

        void ComeBack()
        {
            Transform target = shipCtrl.ShipAnchor.transform;
            // Turns back towards the port, decelerates to local zero, then restores the idle
            // animation and 180° heading and stops the sound started in GoToSea.
            target.LookAt(shipCtrl.transform);
            HOTween.To(target, SHIP_ANIMAION_DURATION, new TweenParms()
                .Prop("localPosition", Vector3.zero)
                .Ease(EaseType.EaseOutQuad)
                .OnComplete(()=> 
                    {
                        IsPlaying = false;
                        shipCtrl.PlayAnimation("idle");
                        target.localEulerAngles = new Vector3(0, 180f, 0);
                        AudioManager.Instance.Stop(target.gameObject);
                    })).Play();
        }

        public void OnModelClick()
        {
            // The click animation plays only while the ship sits in port waiting for or holding an
            // order.
            if (data.CurrentState == TradePortState.RefreshTradeOrder || data.CurrentState == TradePortState.Standby)
            {
                shipCtrl.PlayAnimation("click");
            }
        }
    }
}
