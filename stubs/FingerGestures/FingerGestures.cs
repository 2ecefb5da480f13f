// Stands in for FingerGestures (the touch gesture plug-in): the global gesture event, the touch filter,
// and the pixel-to-centimetre helpers.
using System;
using UnityEngine;

public static class FingerGestures
{
    public delegate bool GlobalTouchFilterDelegate(int fingerIndex, Vector2 position);

    // Raised for every gesture that any recogniser recognises.
    public static event Gesture.EventHandler OnGestureEvent;

    // A touch that any of these refuses starts no gesture.
    public static GlobalTouchFilterDelegate GlobalTouchFilter;

    internal static bool Accepts(int fingerIndex, Vector2 position)
    {
        if (GlobalTouchFilter != null)
        {
            foreach (GlobalTouchFilterDelegate filter in GlobalTouchFilter.GetInvocationList())
            {
                if (!filter(fingerIndex, position))
                {
                    return false;
                }
            }
        }
        return true;
    }

    internal static ScreenRaycastData Raycast(Vector2 position)
    {
        ScreenRaycastData data = new ScreenRaycastData();
        RaycastHit hit;
        if (Camera.main != null && Physics.Raycast(Camera.main.ScreenPointToRay(position), out hit))
        {
            data.GameObject = hit.collider.gameObject;
            data.Hit3D = hit;
        }
        return data;
    }

    internal static void Raise(Gesture gesture)
    {
        if (OnGestureEvent != null)
        {
            OnGestureEvent(gesture);
        }
    }
}

public static class FingerGesturesExtensions
{
    // The stand-in's screen is a desktop display of 96 dots per inch.
    const float Dpi = 96;

    public static float Centimeters(this float pixels)
    {
        return pixels / Dpi * 2.54f;
    }
}
