// Stands in for FingerGestures' recognisers: components that watch the pointer (the engine's Input),
// raise FingerGestures.OnGestureEvent and send EventMessageName with the gesture to their object.
// The pinch watches two fingers of the touch screen (Input's touches).
using UnityEngine;

public abstract class GestureRecognizer : MonoBehaviour
{
    // Pixels the pointer may move before a press becomes a drag.
    protected internal const float MoveTolerance = 5;
    // Seconds a still press takes to become a long press.
    protected const float LongPressTime = 1;

    public string EventMessageName;

    bool down;
    ScreenRaycastData raycast;
    protected Vector2 startPosition, lastPosition;
    protected float startTime;

    // The touch filter is asked each frame: a finger it refuses is up for the recognisers, and one
    // it lets through again (say, once a dragged NGUI item stops covering it) presses anew there.
    void Update()
    {
        Vector2 position = Input.mousePosition;
        bool held = Input.GetMouseButton(0) && FingerGestures.Accepts(0, position);
        // A release and a new press in one frame: the release comes first.
        if (down && (!held || Input.GetMouseButtonUp(0)))
        {
            down = false;
            OnHold(position);
            OnRelease(position);
        }
        if (held && !down)
        {
            down = true;
            startPosition = lastPosition = position;
            startTime = Time.time;
            raycast = FingerGestures.Raycast(position);
            OnPress();
        }
        if (down)
        {
            OnHold(position);
            lastPosition = position;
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

// Two fingers moving apart or together: each change of their distance, once it is past MoveTolerance.
public class PinchRecognizer : MonoBehaviour
{
    public string EventMessageName = "OnPinch";

    bool down, pinching;
    float startDistance, lastDistance;

    void Update()
    {
        bool held = Input.touchCount == 2 && FingerGestures.Accepts(0, Input.GetTouch(0).position) && FingerGestures.Accepts(1, Input.GetTouch(1).position);
        float distance = held ? Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position) : 0;
        if (held && !down)
        {
            down = true;
            pinching = false;
            startDistance = lastDistance = distance;
        }
        if (!held)
        {
            down = false;
            return;
        }
        pinching |= Mathf.Abs(distance - startDistance) > GestureRecognizer.MoveTolerance;
        if (pinching && distance != lastDistance)
        {
            PinchGesture gesture = new PinchGesture { Delta = distance - lastDistance };
            lastDistance = distance;
            FingerGestures.Raise(gesture);
            gameObject.SendMessage(EventMessageName, gesture, SendMessageOptions.DontRequireReceiver);
        }
    }
}
