/*
 * Places a panel at a UI position and mirrors it so it stays on screen. _FlipPanel moves the point
 * and keeps the panel nearly invisible for one frame. It then checks where the left and bottom
 * anchors land in the viewport and rotates the point 180 degrees on each axis whose anchor lies
 * outside.
 */
using UnityEngine;

namespace Base
{
    public class FlipPanelController : CreateInClickObjPosPanel
    {
        protected Transform leftAnchor;
        protected Transform bottomAnchor;

        public FlipPanelController(LSharpBehavior behavior) : base(behavior)
        {
            leftAnchor = mBehavior.GetCtrl("LeftAnchor").transform;
            bottomAnchor = mBehavior.GetCtrl("BottomAnchor").transform;
        }

        protected System.Collections.IEnumerator _FlipPanel(Vector3 uiWorldPos, 
            SystemDelegate.Vector3Delegate OnFlipCompleted = null, bool rotateRight = false, bool rotateDown = false)
        {
            ResetCenterPos(uiWorldPos);
            // Nearly invisible while the anchors settle, so the unflipped layout is not seen for
            // that frame.
            mBehavior.GetComponent<UIPanel>().alpha = 0.01f;
            // Waits one frame before the anchors are read.
            yield return null;

            leftAnchor.GetComponent<UIWidget>().UpdateAnchors();
            bottomAnchor.GetComponent<UIWidget>().UpdateAnchors();

            Vector3 bottomPos = UICamera.mainCamera.WorldToViewportPoint(point.TransformPoint(bottomAnchor.localPosition));
            Vector3 leftPos = UICamera.mainCamera.WorldToViewportPoint(point.TransformPoint(leftAnchor.localPosition));
            // Viewport coordinates run from 0 to 1, so a bottom anchor at y -0.1 flips the panel
            // about x; rotateDown forces the same flip.
            bool rotateX = bottomPos.y < 0 || bottomPos.y > 1 || rotateDown;
            bool rotateY = leftPos.x < 0 || leftPos.x > 1 || rotateRight;

            Vector3 rotate = new Vector3(rotateX ? 180 : 0, rotateY ? 180 : 0);
            point.localEulerAngles = rotate;

            // The callback receives the final rotation, for example (180, 0, 0) for a vertical
            // flip only.
            if (OnFlipCompleted != null)
            {
                OnFlipCompleted(rotate);
            }

            mBehavior.GetComponent<UIPanel>().alpha = 1;
        }
    }
}
