/*
 * Serves as a panel base that moves its Point child to a given UI world position and keeps the
 * live instance in the static Instance field.
 */
using UnityEngine;

namespace Base
{
    public class CreateInClickObjPosPanel : LMonoBehaviour
    {
        public static CreateInClickObjPosPanel Instance;
        protected Transform point;
        /// <summary>
        /// 按钮位置
        /// </summary>
        public Vector3 UIWorldPos { get; private set; }

        public CreateInClickObjPosPanel(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;
            point = mBehavior.GetCtrl("Point").transform;
        }

        public override void OnDestroy()
        {
            Instance = null;
            base.OnDestroy();
        }

        protected virtual void ResetCenterPos(Vector3 uiWorldPos)
        {
            UIWorldPos = uiWorldPos;
            // Converted into this panel's local space, with z dropped to 0 so the point stays on
            // the panel plane.
            Vector3 localPos = transform.InverseTransformPoint(uiWorldPos);
            point.transform.localPosition = new Vector3(localPos.x, localPos.y, 0);
        }
    }
}
