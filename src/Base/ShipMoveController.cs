/*
 * Drives the player's ship over a NavMesh and switches its model between run and idle animations.
 * CreateShip must have been called before Move, because the animation coroutine uses the model
 * controller it creates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Base
{
    public class ShipMoveController : LMonoBehaviour
    {
        public static ShipMoveController Instance;
        private ShipModelController modelCtrl;
        private NavMeshAgent ship;
        private GameObject modelPos;

        private bool isRunning;

        public ShipMoveController(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;
            ship = gameObject.GetComponent<NavMeshAgent>();
            modelPos = mBehavior.GetCtrl("ModelPos");
        }

        public override void OnDestroy()
        {
            Instance = null;
            base.OnDestroy();
        }

        public void CreateShip()
        {
            if (modelCtrl == null)
            {
                // The model controller is created once under ModelPos and reused for later ship
                // changes.
                modelCtrl = ShipModelController.Create(Instance.modelPos, true);
            }
            modelCtrl.CreateShip(WorldMapManager.Instance.ShipID);
            UnityEngine.Object.Destroy(modelCtrl.ActiveShip.GetComponent<BoxCollider>());
        }

        public void Move(Vector3 position)
        {
            if (!ship.enabled)
            {
                // The agent is switched back on if it was disabled, so SetDestination can work.
                ship.enabled = true;
            }

            ship.SetDestination(position);

            // While the coroutine runs, a new destination only retargets the agent; it does not
            // start a second loop.
            if (!isRunning)
            {
                StartCoroutine(_ShipAnimation());
            }
        }

        private IEnumerator _ShipAnimation()
        {
            isRunning = true;
            modelCtrl.PlayAnimation("run");
            Vector3 lastPos;
            do
            {
                lastPos = transform.localPosition;
                yield return new WaitForSeconds(0.1f);
            } while (lastPos != transform.localPosition);
            modelCtrl.PlayAnimation("idle");
            isRunning = false;
        }
    }
}
