/*
 * Turns taps and drags on the sea surface into move orders for the ship. A global touch filter
 * drops any touch whose ray from the UI camera hits a collider, so touches over UI controls never
 * reach the sea.
 */
using UnityEngine;

namespace Base
{
    public class OceanMovePlane : LMonoBehaviour
    {
        public static OceanMovePlane Instance;
        private MultiTouchItem touchItem;
        private Ray ray;
        private RayCastHitResult hitResult;

        public OceanMovePlane(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;
            touchItem = gameObject.AddComponent<MultiTouchItem>();
            touchItem.OnTapEvent += OnTap;
            touchItem.OnDragEvent += OnTap;
            // The filter is a static event, so it is removed in OnDestroy to stop it outliving
            // this object.
            FingerGestures.GlobalTouchFilter += ShouldProcessTouch;
        }

        public override void OnDestroy()
        {
            Instance = null;
            base.OnDestroy();
            FingerGestures.GlobalTouchFilter -= ShouldProcessTouch;
        }

        private bool ShouldProcessTouch(int fingerIndex, Vector2 position)
        {
            if (UICamera.currentCamera == null)
            {
                return false;
            }
            // Ignore if finger is over a NGUI control
            Ray ray = UICamera.currentCamera.ScreenPointToRay(position);
            // Any collider on the ray counts as UI, and the touch is then dropped.
            bool Hited = Physics.Raycast(ray, float.PositiveInfinity);
            if (Hited)
            {
                return false;
            }
            return true;
        }

        private void OnTap(Gesture g)
        {
            // The ray uses the mouse position, not the gesture's position.
            ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            hitResult = PhysisUtil.Raycast(ray);
            if (hitResult.Result)
            {
                // Only hits on the collider with this exact name move the ship; hits on other
                // colliders are ignored.
                if (hitResult.Hit.collider.name == "huodongquyu001")
                {
                    ShipMoveController.Instance.Move(hitResult.Hit.point);
                }
            }
        }
    }

}
