// Stands in for FingerGestures' recognisers: components that watch the pointer (the engine's Input),
// raise FingerGestures.OnGestureEvent and send EventMessageName with the gesture to their object.
using UnityEngine;

public abstract class GestureRecognizer : MonoBehaviour
{
    // Pixels the pointer may move before a press becomes a drag.
    protected const float MoveTolerance = 5;
    // Seconds a still press takes to become a long press.
    protected const float LongPressTime = 1;

    public string EventMessageName;

    bool down;
    ScreenRaycastData raycast;
    protected Vector2 startPosition, lastPosition;
    protected float startTime;

    void Update()
    {
        Vector2 position = Input.mousePosition;
        if (Input.GetMouseButtonDown(0) && FingerGestures.Accepts(0, position))
        {
            down = true;
            startPosition = lastPosition = position;
            startTime = Time.time;
            raycast = FingerGestures.Raycast(position);
            OnPress();
        }
        if (!down)
        {
            return;
        }
        OnHold(position);
        lastPosition = position;
        if (Input.GetMouseButtonUp(0))
        {
            down = false;
            OnRelease(position);
        }
    }

    protected bool Moved(Vector2 position)
    {
        return Vector2.Distance(position, startPosition) > MoveTolerance;
    }

    protected void Send(Gesture gesture, Vector2 position)
    {
        gesture.StartObject = raycast.GameObject;
        gesture.Raycast = position == startPosition ? raycast : FingerGestures.Raycast(position);
        FingerGestures.Raise(gesture);
        gameObject.SendMessage(EventMessageName, gesture, SendMessageOptions.DontRequireReceiver);
    }

    protected abstract void OnPress();

    protected abstract void OnHold(Vector2 position);

    protected abstract void OnRelease(Vector2 position);
}

// A press let go before a long press, without moving.
public class TapRecognizer : GestureRecognizer
{
    bool moved;

    public TapRecognizer()
    {
        EventMessageName = "OnTap";
    }

    protected override void OnPress()
    {
        moved = false;
    }

    protected override void OnHold(Vector2 position)
    {
        moved |= Moved(position);
    }

    protected override void OnRelease(Vector2 position)
    {
        if (!moved && Time.time - startTime < LongPressTime)
        {
            Send(new TapGesture(), position);
        }
    }
}

// A press held still for LongPressTime; raised once, while held.
public class LongPressRecognizer : GestureRecognizer
{
    bool done;

    public LongPressRecognizer()
    {
        EventMessageName = "OnLongPress";
    }

    protected override void OnPress()
    {
        done = false;
    }

    protected override void OnHold(Vector2 position)
    {
        done |= Moved(position);
        if (!done && Time.time - startTime >= LongPressTime)
        {
            done = true;
            Send(new LongPressGesture(), position);
        }
    }

    protected override void OnRelease(Vector2 position)
    {
    }
}

// A press that moves: Started once past MoveTolerance, Updated on each move, Ended on release.
public class DragRecognizer : GestureRecognizer
{
    bool dragging;

    public DragRecognizer()
    {
        EventMessageName = "OnDrag";
    }

    protected override void OnPress()
    {
        dragging = false;
    }

    protected override void OnHold(Vector2 position)
    {
        if (!dragging && Moved(position))
        {
            dragging = true;
            Send(new DragGesture { Phase = ContinuousGesturePhase.Started, DeltaMove = position - startPosition }, position);
        }
        else if (dragging && position != lastPosition)
        {
            Send(new DragGesture { Phase = ContinuousGesturePhase.Updated, DeltaMove = position - lastPosition }, position);
        }
    }

    protected override void OnRelease(Vector2 position)
    {
        if (dragging)
        {
            dragging = false;
            Send(new DragGesture { Phase = ContinuousGesturePhase.Ended }, position);
        }
    }
}
