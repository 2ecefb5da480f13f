/*
 * Pins a UI element over a 3D target. The target's position goes through the game camera to screen
 * space, back through the UI camera to world space, and into the parent's local space with z set
 * to zero. Both cameras are found by layer when not set. Assigning a non-null Target re-runs
 * Awake, so the element moves into place at once.
 */
using UnityEngine;

public class FollowTarget : MonoBehaviour
{
    private Camera _gameCamera;
    [HideInInspector]
    public Camera gameCamera
    {
        get
        {
            if (_gameCamera == null)
            {
                // The lookup uses the target's layer, so the first read needs Target to be set.
                _gameCamera = NGUITools.FindCameraForLayer(this.Target.gameObject.layer);
            }
            return _gameCamera;
        }
        set
        {
            _gameCamera = value;
        }
    }
    [HideInInspector]
    public Camera uiCamera;
    [SerializeField]
    private Transform target_;
    public Transform Target
    {
        get
        {
            return target_;
        }
        set
        {
            target_ = value;
            if (target_ != null)
            {
                // Re-running Awake caches mTrans, finds the UI camera and positions the element
                // immediately.
                Awake();
            }
        }
    }
    private Transform mTrans;
    public static FollowTarget Add(Transform anchor, GameObject gameObj)
    {
        if (anchor == null)
        {
            return null;
        }
        FollowTarget script = gameObj.GetComponent<FollowTarget>();
        if (script == null)
        {
            script = gameObj.AddComponent<FollowTarget>();
        }
        script.Target = anchor;
        return script;
    }

    void Awake()
    {
        mTrans = transform;
        if (target_)
        {
            if (uiCamera == null)
            {
                uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
            }
            LateUpdate();
        }
    }

    void LateUpdate()
    {
        // target_ is tested first, so the gameCamera getter, which reads Target's layer, is never
        // reached without a target.
        if (target_ && uiCamera != null && gameCamera != null)
        {
            mTrans.localPosition = GetScreenPos(target_);
        }
    }

    public Vector3 GetScreenPos(Transform trans)
    {
        return GetScreenPos(trans.position);
    }

    public Vector3 GetScreenPos(Vector3 ve3)
    {
        Vector3 screenPos = gameCamera.WorldToScreenPoint(ve3);
        screenPos = uiCamera.ScreenToWorldPoint(screenPos);
        // The result is in the parent's local space, so the object needs a parent.
        screenPos = mTrans.parent.InverseTransformPoint(screenPos);
        screenPos.z = 0f;
        return screenPos;
    }
}
