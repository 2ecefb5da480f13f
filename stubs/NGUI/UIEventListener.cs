// Stands in for NGUI's UIEventListener: passes the pointer messages that UICamera sends to an object on to delegates.
using UnityEngine;

/// <summary>
/// Only four delegates exist; NGUI's onHover, onSelect, onDrag, onDrop and onKey are absent here.
/// </summary>
public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);

    public VoidDelegate onClick;
    public BoolDelegate onPress;
    public VoidDelegate onDragStart;
    public VoidDelegate onDragOver;

    void OnClick() { if (onClick != null) onClick(gameObject); }
    void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
    void OnDragStart() { if (onDragStart != null) onDragStart(gameObject); }
    void OnDragOver(GameObject dragged) { if (onDragOver != null) onDragOver(gameObject); }

    public void AddClick(EventDelegate.Callback callback) { onClick += go => callback(); }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null) listener = go.AddComponent<UIEventListener>();
        return listener;
    }
}
