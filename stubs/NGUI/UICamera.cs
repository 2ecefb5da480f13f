// Stands in for NGUI's UICamera: the UI camera that delivers pointer and keyboard events to objects as messages.
// Each frame the first UI camera takes Input's mouse as NGUI does: a press goes to the object under the
// pointer (OnPress, selection); a move past the drag threshold drags it (OnDragStart, OnDrag with the move,
// OnDragOver to each object it comes over); a release ends the drag (OnDragEnd, OnPress false, OnDrop on
// the object under the pointer) or clicks (OnPress false, OnClick). The object under the pointer is the
// nearest collider on the camera's ray. The views do not lay widgets out, so many of a panel share one
// place: among those, the one the host points at (PointAt) is the one under the pointer.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
    public delegate void BoolDelegate(GameObject go, bool state);

    static List<UICamera> list = new List<UICamera>();

    public static Camera currentCamera;
    public static GameObject hoveredObject { get; private set; }
    static GameObject selectedObject;
    static GameObject pointedAt, pressedObject;
    static bool dragging;
    static Vector3 pressPosition, lastPosition;
    // Screen pixels the pointer moves before a press becomes a drag.
    const float mouseDragThreshold = 4f;
    public static BoolDelegate onSelect;

    Camera mCam;
    public Camera cachedCamera { get { if (mCam == null) mCam = GetComponent<Camera>(); return mCam; } }

    public static Camera mainCamera { get { return list.Count > 0 ? list[0].cachedCamera : null; } }
    // True while the pointer is down on a UI object (or, in a drag, over one).
    public static bool isOverUI { get { return hoveredObject != null; } }

    void Awake() { list.Add(this); }
    void OnDestroy() { list.Remove(this); if (currentCamera == mCam) currentCamera = null; }
    // The first UI camera handles each frame's events, as the engine's event camera would.
    void Update()
    {
        if (list.Count == 0 || list[0] != this) return;
        currentCamera = cachedCamera;
        Vector3 pos = Input.mousePosition;
        // A release and a new press in one frame: the release comes first.
        if (Input.GetMouseButtonUp(0) && pressedObject != null)
        {
            GameObject pressed = pressedObject;
            pressedObject = null;
            hoveredObject = Raycast(pos);
            if (dragging) Notify(pressed, "OnDragEnd", null);
            Notify(pressed, "OnPress", false);
            if (dragging) Notify(hoveredObject, "OnDrop", pressed);
            else if (hoveredObject == pressed) Notify(pressed, "OnClick", null);
            hoveredObject = null;
        }
        if (Input.GetMouseButtonDown(0))
        {
            pressedObject = hoveredObject = Raycast(pos);
            dragging = false;
            pressPosition = lastPosition = pos;
            Notify(pressedObject, "OnPress", true);
            if (pressedObject != null) Select(pressedObject);
        }
        else if (pressedObject != null && Input.GetMouseButton(0) && pos != lastPosition)
        {
            if (!dragging && Vector3.Distance(pos, pressPosition) > mouseDragThreshold)
            {
                dragging = true;
                Notify(pressedObject, "OnDragStart", null);
            }
            if (dragging)
            {
                Notify(pressedObject, "OnDrag", (Vector2)(pos - lastPosition));
                GameObject over = Raycast(pos);
                if (over != hoveredObject) Notify(over, "OnDragOver", pressedObject);
                hoveredObject = over;
            }
            lastPosition = pos;
        }
    }

    // Host side: the UI object the pointer is over, among those that share its place (null: none).
    public static void PointAt(GameObject go) { pointedAt = go; }

    // The nearest collider on the ray through the screen point, or the one pointed at among the nearest (within a
    // unit: the screens stand 100 apart).
    static GameObject Raycast(Vector3 pos)
    {
        Camera cam = mainCamera;
        RaycastHit[] hits = cam == null ? new RaycastHit[0] : Physics.RaycastAll(cam.ScreenPointToRay(pos));
        if (hits.Length == 0) return null;
        foreach (RaycastHit hit in hits)
            if (hit.distance <= hits[0].distance + 1f && hit.collider.gameObject == pointedAt) return pointedAt;
        return hits[0].collider.gameObject;
    }

    public static UICamera FindCameraForLayer(int layer)
    {
        foreach (UICamera cam in list)
            if ((cam.cachedCamera.cullingMask & (1 << layer)) != 0) return cam;
        return null;
    }

    // Sends funcName to the scripts of an active object.
    static void Notify(GameObject go, string funcName, object obj)
    {
        if (go != null && go.activeInHierarchy) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }

    // A pointer's tap on go: press, selection, release and click. False when go is hidden or its collider is off.
    public static bool Click(GameObject go)
    {
        Collider col = go.GetComponent<Collider>();
        if (!go.activeInHierarchy || (col != null && !col.enabled)) return false;
        currentCamera = mainCamera;
        hoveredObject = go;
        Notify(go, "OnPress", true);
        Select(go);
        Notify(go, "OnPress", false);
        Notify(go, "OnClick", null);
        hoveredObject = null;
        return true;
    }

    static void Select(GameObject go)
    {
        if (selectedObject == go) return;
        if (selectedObject != null)
        {
            Notify(selectedObject, "OnSelect", false);
            if (onSelect != null) onSelect(selectedObject, false);
        }
        selectedObject = go;
        Notify(go, "OnSelect", true);
        if (onSelect != null) onSelect(go, true);
    }

    // Keys typed while an object is selected; "\n" is the Enter key.
    public static void Type(string text) { Notify(selectedObject, "OnInput", text); }
}
