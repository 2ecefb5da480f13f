using UnityEngine;

namespace Base
{
	public class LoginHitController : LMonoBehaviour
	{
		private UIGrid parentGrid;

		public LoginHitController (LSharpBehavior behavior) : base (behavior)
		{
			parentGrid = mBehavior.GetComponentInParent<UIGrid> ();

			// Type 1 is passed for the initial state; CheckActive ignores it unless it equals
			// ActivePlanType.LoginWeek.
			CheckActive (1, LoginManager.Instance.Tips);
			EventNotificationCenter.GetInstance ().AddListener<int, bool> ("active_tip_notify", CheckActive);
			UIButton btn = mBehavior.GetComponent<UIButton> ();
			EventDelegate.Add (btn.onClick, OnBtnClick);
		}

		public override void OnDestroy ()
		{
			base.OnDestroy ();

			EventNotificationCenter.GetInstance ().RemoveListener<int, bool> ("active_tip_notify", CheckActive);
		}

		private void CheckActive (int type, bool state)
		{
			if (type != (int)ActivePlanType.LoginWeek) {
				return;
			}

			gameObject.SetActive (state);

			if (state) {
				mBehavior.GetComponent<Animation> ().Play ();
			}

			// Showing or hiding this object changes the parent grid's layout, so the grid is told
			// to reposition.
			parentGrid.repositionNow = true;
		}

		private void OnBtnClick ()
		{
			// This takes the first Active building and throws if none exists.
			Building building = BuildingManager.Instance.GetBuildingsByType ((int)BuildingType.Active) [0];
			building.OnTap ((Gesture)null);
			// This keeps the tapped building on screen with a fixed offset.
			building.bd.KeepInScreen (building, new Vector3 (300f, 250f, 0f));
		}
	}
}
