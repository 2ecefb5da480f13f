// Stands in for NGUI's UIProgressBar and UISlider: a value from 0 to 1 shown by the foreground's fill, with onChange;
// a slider takes its value from the pointer's place along its collider, left to right, on a press and in a drag.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    public UIWidget foregroundWidget;
    public UIWidget backgroundWidget;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set
        {
            value = Mathf.Clamp01(value);
            if (value == mValue) return;
            mValue = value;
            UIBasicSprite fg = foregroundWidget as UIBasicSprite;
            if (fg != null) fg.fillAmount = value;
            EventDelegate.Execute(onChange);
        }
    }
}

public class UISlider : UIProgressBar
{
    void OnPress(bool isPressed) { if (isPressed) Follow(); }
    void OnDrag(Vector2 delta) { Follow(); }

    void Follow()
    {
        Collider c = GetComponent<Collider>();
        Camera cam = UICamera.currentCamera;
        if (c == null || cam == null) return;
        float left = cam.WorldToScreenPoint(c.bounds.min).x, right = cam.WorldToScreenPoint(c.bounds.max).x;
        if (right > left) value = (Input.mousePosition.x - left) / (right - left);
    }
}
