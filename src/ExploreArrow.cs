/*
 * Shows a UI arrow that points toward a world target whenever that target is off screen. Each
 * frame the target is projected through the camera captured by Init. The arrow hides by zeroing
 * the widget alpha when the target is on screen or when either target or ship is unset. Otherwise
 * it turns about z toward the target, measured from the screen centre. Init has to run before
 * Update tracks a target, because Init is where Camera.main is stored.
 */
using UnityEngine;

public class ExploreArrow : MonoBehaviour
{
    Transform target;
    public Transform Target
    {
        get { return target; }
        set
        {
            target = value;
            // A null target deactivates the whole object. A new target starts hidden until the
            // next Update decides visibility.
            gameObject.SetActive(target != null);
            Hide(true);
        }
    }

    Transform shipTrans;

    public bool rotate = false;

    UIWidget widget;

    void Awake()
    {
        widget = GetComponent<UIWidget>();
        widget.alpha = 0;
    }

    private Camera camera3d;

    private bool isInit = false;

    public void Init()
    {
        if (isInit)
        {
            return;
        }
        isInit = true;

        camera3d = Camera.main;
        if (Target == null)
        {
            widget.alpha = 0f;
        }
    }

    public void InitShip(Transform ship)
    {
        shipTrans = ship;
    }

    Vector3 _screenCenterPos;
    private Vector3 screenCenterPos
    {
        get
        {
            // Vector3.zero marks "not yet computed". The centre is worked out once from UIHelper's
            // screen size and then kept.
            if (_screenCenterPos == Vector3.zero)
            {
                _screenCenterPos = new Vector3(UIHelper.ScreenWidth / 2, UIHelper.ScreenHeight / 2, 0);
            }
            return _screenCenterPos;
        }
    }

    Vector3 _targetPos;
    Vector3 _displacement;
    void Update()
    {
        bool isHide = false;
        if (Target == null || shipTrans == null)
        {
            isHide = true;
        }
        else
        {
            _targetPos = camera3d.WorldToScreenPoint(target.position);
            if (UIHelper.IsPositionInScreen(_targetPos))
            {
                isHide = true;
            }
            else
            {
                _displacement = _targetPos - screenCenterPos;
                // The angle is taken from screen-up to the direction from the centre toward the
                // projected target.
                transform.localEulerAngles = new Vector3(0, 0, UIHelper.Angle(Vector2.up, _displacement.normalized));
            }
        }
        Hide(isHide);
    }

    private void Hide(bool hide)
    {
        widget.alpha = hide ? 0 : 1;
    }
}
