/*
 * Receives gesture messages for one object and forwards them to assignable handlers, working with
 * the single object registered in MultiTouch. A tap on another item first releases the registered
 * one. A tap on the registered item releases it and fires the tap handler, unless DontReleaseOnce
 * is set, which swallows that one tap and clears the flag.
 */
using System;
using UnityEngine;

public class MultiTouchItem : MonoBehaviour 
{
    public Gesture.EventHandler OnDragEvent;
    public Gesture.EventHandler LongPressEvent;
    public Gesture.EventHandler OnTapEvent;
    public Gesture.EventHandler OnReleased;
    public bool DontReleaseOnce;

    public void OnDrag(DragGesture gesture)
    {
        // True only while the drag is in its Updated phase.
        MultiTouch.Instance.isDraggingBuild = gesture.Phase == ContinuousGesturePhase.Updated;

        if (OnDragEvent != null)
        {
            OnDragEvent(gesture);
        }
    }
    public void OnLongPressed(LongPressGesture gesture)
    {
        // Long presses over UI are ignored.
        if (UICamera.isOverUI) { return; }
        if (LongPressEvent != null)
        {
            LongPressEvent(gesture);
        }
    }
    public void OnTaped(TapGesture gesture)
    {
        if (MultiTouch.Instance.CanTap)
        {
            if (MultiTouch.Instance.Reg != null)
            {
                if (!MultiTouch.Instance.IsMe(gameObject))
                {
                    // After the other item is released, this item's tap handler still runs below.
                    MultiTouch.Instance.Reg.GetComponent<MultiTouchItem>().OnRelease(gesture);
                }
                else
                {                    
                    if (DontReleaseOnce)
                    {
                        DontReleaseOnce = false;
                    }
                    else
                    {
                        OnRelease(gesture);

                        if (OnTapEvent != null)
                        {
                            OnTapEvent(gesture);
                        }
                    }
                    return;
                }
            }

            if (OnTapEvent != null)
            {
                OnTapEvent(gesture);              
            }
        }
    }

    public void OnRelease(Gesture gesture)
    {
        if (OnReleased != null)
        {
            OnReleased(gesture);
        }

        // Release always clears the registration, even when called on an item that is not the
        // registered one.
        MultiTouch.Instance.Reg = null;
    }
}
