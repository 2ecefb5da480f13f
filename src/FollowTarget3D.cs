/*
 * Copies its target's world position onto this object every LateUpdate, leaving rotation and scale
 * untouched. Add creates or reuses the component and returns null for a missing anchor.
 */
using UnityEngine;

public class FollowTarget3D : MonoBehaviour
{
    private Transform target_;

    public static FollowTarget3D Add(Transform anchor, GameObject gameObj)
    {
        if (anchor == null)
        {
            return null;
        }
        FollowTarget3D script = gameObj.GetComponent<FollowTarget3D>();
        if (script == null)
        {
            script = gameObj.AddComponent<FollowTarget3D>();
        }
        script.SetTarget(anchor);
        return script;
    }

    void LateUpdate()
    {
        // An unset or destroyed target leaves the object where it last was.
        if (target_)
        {
            transform.position = target_.position;
        }
    }

    public void SetTarget(Transform target)
    {
        target_ = target;
    }
}
