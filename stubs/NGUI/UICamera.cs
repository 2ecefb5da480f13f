// Stands in for NGUI's UICamera: the UI camera that delivers pointer and keyboard events to objects as messages.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
    public delegate void BoolDelegate(GameObject go, bool state);

    static List<UICamera> list = new List<UICamera>();

    public static Camera currentCamera;
    static GameObject hoveredObject;
    static GameObject selectedObject;
    public static BoolDelegate onSelect;

    Camera mCam;
    public Camera cachedCamera { get { if (mCam == null) mCam = GetComponent<Camera>(); return mCam; } }

    public static Camera mainCamera { get { return list.Count > 0 ? list[0].cachedCamera : null; } }
    // True while the pointer is down on a UI object.
    public static bool isOverUI { get { return hoveredObject != null; } }

    void Awake() { list.Add(this); }
    void OnDestroy() { list.Remove(this); if (currentCamera == mCam) currentCamera = null; }
    // The first UI camera handles each frame's events, as the engine's event camera would.
    void Update() { if (list.Count > 0 && list[0] == this) currentCamera = cachedCamera; }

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
        if (selectedObject != go)
        {
            if (selectedObject != null)
            {
                Notify(selectedObject, "OnSelect", false);
                if (onSelect != null) onSelect(selectedObject, false);
            }
            selectedObject = go;
            Notify(go, "OnSelect", true);
            if (onSelect != null) onSelect(go, true);
        }
        Notify(go, "OnPress", false);
        Notify(go, "OnClick", null);
        hoveredObject = null;
        return true;
    }

    // Keys typed while an object is selected; "\n" is the Enter key.
    public static void Type(string text) { Notify(selectedObject, "OnInput", text); }
}
