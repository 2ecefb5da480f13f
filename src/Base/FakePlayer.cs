/*
 * A computer-driven ship that wanders between ports over the nav mesh. Refresh builds its model
 * and takes the current position as its port. Move hands that port back to the manager, sends the
 * agent to a new one and starts a coroutine that plays the run animation until the ship stops. It
 * then idles, waits three seconds and moves to the next free port, so once moved it keeps going on
 * its own.
 */
using Holoville.HOTween;
using System.Collections;
using UnityEngine;

namespace Base
{
    public class FakePlayer : LMonoBehaviour
    {
		private NavMeshAgent agent;

		private bool isRunning;

		private FakePlayerInfo currentInfo;

		private ShipModelController modelCtrl;

		private GameObject effectObj;

		private Vector3 targetPos = Vector3.zero;

		private GameObject modelPos;
		public FakePlayer(LSharpBehavior behavior) : base(behavior)
		{
			agent = gameObject.GetComponent<NavMeshAgent>();
			modelPos = mBehavior.GetCtrl("ModelPos");
		}

		public void Refresh(FakePlayerInfo playerInfo)
		{
				targetPos = gameObject.transform.localPosition;

			currentInfo = playerInfo;
			
			if (modelCtrl == null)
			{
				modelCtrl = ShipModelController.Create(modelPos, true);
			}
			modelCtrl.CreateShip(currentInfo.shipId);
			Object.Destroy(modelCtrl.ActiveShip.GetComponent<BoxCollider>());
		}

		public void Move(Vector3 position)
		{
				FakePlayerManager.Instance.SetPort(targetPos, false);
				targetPos = position;
				if (!agent.enabled)
				{
					agent.enabled = true;
				}
				agent.SetDestination(position);
				
				// isRunning keeps a single animation loop alive; a target given mid-run is
				// followed by the agent under the same loop.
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
			}
			while (lastPos != transform.localPosition);
						modelCtrl.PlayAnimation("idle");
			isRunning = false;
				FakePlayerManager.Instance.SetPort(targetPos, false);
				yield return new WaitForSeconds(3);
				Move(FakePlayerManager.Instance.GetFreePort());
		}
    }
}
