/*
 * Keeps this object on a circle around CenterAnchor, working in the parent's local space. Each
 * frame it keeps y and z and recomputes x from the vertical offset to the anchor. It then reports
 * the absolute size of that offset to onPosChangeEvent. Set reconfigures it at runtime, and
 * Refresh runs one update at once.
 */
using UnityEngine;

public class CurveHelper : MonoBehaviour
{
    public Transform CenterAnchor;
    public float Radius = 0;

    private float radius2 = 0;

    public SystemDelegate.FloatDelegate onPosChangeEvent;

    public bool IsLeft = true;

    void Awake()
    {
        radius2 = Radius * Radius;
    }

    public void Set(Transform centerAnchor, float radius, bool isLeft, SystemDelegate.FloatDelegate onPosChange)
    {
        CenterAnchor = centerAnchor;
        IsLeft = isLeft;
        Radius = radius;
        // The squared radius is cached here and in Awake, so a later change to Radius alone leaves
        // radius2 stale until Set is called.
        radius2 = Radius * Radius;
        onPosChangeEvent = onPosChange;
    }

    private Vector3 _pos;
    private Vector3 _centerPos;
    private Vector3 _distance;
    private float _x;
    void Update()
    {
        if (CenterAnchor == null)
        {
            return;
        }
        _pos = transform.localPosition;
        _centerPos = transform.parent.InverseTransformPoint(CenterAnchor.position);

        _distance = _pos - _centerPos;
        // Beyond the circle's vertical reach the square root would get a negative argument, so x
        // is left where it is.
        if (Mathf.Abs(_distance.y) > Radius)
        {
            _x = _pos.x;
        }
        else
        {
            // Example: with Radius 10, a y offset of 6 and IsLeft set, x = -sqrt(100 - 36) = -8
            // plus the anchor's local x.
            _x = Mathf.Sqrt(radius2 - _distance.y * _distance.y) * (IsLeft ? -1 : 1) + _centerPos.x;
        }
        //基于父对象的坐标系！
        transform.localPosition = new Vector3(_x, _pos.y, _pos.z);

        if (null != onPosChangeEvent)
        {
            // The callback gets the vertical distance even when it exceeds Radius.
            onPosChangeEvent(Mathf.Abs(_distance.y));
        }
    }

    public void Refresh()
    {
        Update();
    }
}
