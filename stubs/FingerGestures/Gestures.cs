// Stands in for FingerGestures' gesture types: what a recogniser passes to its listeners.
using UnityEngine;

public enum ContinuousGesturePhase
{
    None,
    Started,
    Updated,
    Ended,
}

// What the ray from the camera through a point of the gesture hit.
public struct ScreenRaycastData
{
    public GameObject GameObject;
    public RaycastHit Hit3D;
}

public abstract class Gesture
{
    public delegate void EventHandler(Gesture gesture);

    // The ray through the gesture's current point (a drag's moves it on).
    public ScreenRaycastData Raycast;

    internal GameObject StartObject;

    // The object under the gesture's start point (null when the ray hit nothing). A gesture that starts over
    // nothing but a mesh (the island's ground), as a drag out of an NGUI item does, selects the object under its
    // current point instead, one after another as it comes over them.
    public GameObject Selection
    {
        get { return StartObject == null || StartObject.GetComponent<Collider>() is MeshCollider ? Raycast.GameObject : StartObject; }
    }
}

public class TapGesture : Gesture
{
}

public class LongPressGesture : Gesture
{
}

public class DragGesture : Gesture
{
    public ContinuousGesturePhase Phase;
    // Screen pixels moved since the last event of this drag.
    public Vector2 DeltaMove;
}

public class PinchGesture : Gesture
{
    // Change of the distance between the two fingers, in pixels.
    public float Delta;
}

public class TwistGesture : Gesture
{
    // Degrees turned since the last event.
    public float DeltaRotation;
}
