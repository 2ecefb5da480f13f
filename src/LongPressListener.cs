using System;
using UnityEngine;

/// <summary>
/// Reports a press held for longPressTime seconds: onLongPress(true) once the time is reached
/// and onLongPress(false) when that press ends. A shorter press reports nothing.
/// </summary>
public class LongPressListener : MonoBehaviour
{
    public float longPressTime = 0.5f;
    public Action<bool> onLongPress;

    private bool pressed;
    private bool longPressed;
    private float pressTime;

    public static LongPressListener Get(GameObject go)
    {
        LongPressListener listener = go.GetComponent<LongPressListener>();
        if (listener == null)
        {
            listener = go.AddComponent<LongPressListener>();
        }
        return listener;
    }

    // NGUI sends OnPress to the pressed object.
    void OnPress(bool isPressed)
    {
        pressed = isPressed;
        pressTime = Time.realtimeSinceStartup;
        if (!isPressed && longPressed)
        {
            longPressed = false;
            if (onLongPress != null)
            {
                onLongPress(false);
            }
        }
    }

    void Update()
    {
        if (pressed && !longPressed && Time.realtimeSinceStartup - pressTime >= longPressTime)
        {
            longPressed = true;
            if (onLongPress != null)
            {
                onLongPress(true);
            }
        }
    }
}
