/*
 * Snaps this object each LateUpdate to its target's world position, then zeroes its local z so it
 * stays on its parent's plane. It switches itself off once the target's own active flag is off.
 * Add reuses an existing component or adds one, and returns null for a missing anchor.
 */
using UnityEngine;

public class Follow2DTarget : MonoBehaviour
{
    private Transform target_;

    public static Follow2DTarget Add(Transform anchor, GameObject gameObj)
    {
        if (anchor == null)
        {
            return null;
        }
        Follow2DTarget script = gameObj.GetComponent<Follow2DTarget>();
        if (script == null)
        {
            script = gameObj.AddComponent<Follow2DTarget>();
        }
        script.SetTarget(anchor);
        return script;
    }

    void LateUpdate()
    {
        if (target_)
        {
            transform.position = target_.position;
            // The world position is copied first, then the local z is flattened.
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
            if (!target_.gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
        }
    }

    public void SetTarget(Transform target)
    {
        target_ = target;
    }
}
