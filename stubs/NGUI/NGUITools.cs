// Stands in for NGUI's NGUITools, NGUIMath and RealTime: helpers for children, activity, layers, depth and widget bounds.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
    public static GameObject AddChild(GameObject parent) { return AddChild(parent, true); }

    /// <summary>
    /// The undo flag is ignored in this stub; NGUI, in the editor, registers an undo step for the
    /// new object when undo is true.
    /// </summary>
    public static GameObject AddChild(GameObject parent, bool undo)
    {
        GameObject go = new GameObject();
        Attach(go, parent);
        return go;
    }

    // An instance of prefab under parent, keeping the prefab's name.
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab) as GameObject;
        go.name = prefab.name;
        Attach(go, parent);
        return go;
    }

    public static T AddChild<T>(GameObject parent) where T : Component
    {
        GameObject go = AddChild(parent);
        // The stub names the object with the bare type name; NGUI drops a leading "UI" from it, so
        // a UILabel child would be named "Label" there.
        go.name = typeof(T).Name;
        return go.AddComponent<T>();
    }

    static void Attach(GameObject go, GameObject parent)
    {
        if (parent == null) return;
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
    }

    // Shifts the depth of the panels under go or, with no panel on go, of its widgets.
    public static void AdjustDepth(GameObject go, int adjustment)
    {
        if (go == null) return;
        if (go.GetComponent<UIPanel>() != null)
            foreach (UIPanel p in go.GetComponentsInChildren<UIPanel>(true)) p.depth += adjustment;
        else
            foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) w.depth += adjustment;
    }

    // A game object leaves its parent at once, so the parent's child count drops before the frame ends.
    public static void Destroy(Object obj)
    {
        if (obj == null) return;
        GameObject go = obj as GameObject;
        if (go != null) go.transform.parent = null;
        Object.Destroy(obj);
    }

    public static void DestroyChildren(this Transform t)
    {
        while (t.childCount > 0) Destroy(t.GetChild(0).gameObject);
    }

    public static Camera FindCameraForLayer(int layer)
    {
        UICamera ui = UICamera.FindCameraForLayer(layer);
        if (ui != null) return ui.cachedCamera;
        Camera cam = Camera.main;
        return cam != null && (cam.cullingMask & (1 << layer)) != 0 ? cam : null;
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        return go == null ? null : FindInParents<T>(go.transform);
    }

    public static T FindInParents<T>(Transform t) where T : Component
    {
        for (; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null) return comp;
        }
        return null;
    }

    public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }

    // Widgets here look up their panel when they need it, so a new parent needs no notice.
    public static void MarkParentAsChanged(GameObject go) { }

    public static void SetActive(GameObject go, bool state) { if (go != null) go.SetActive(state); }

    public static void SetActiveChildren(GameObject go, bool state)
    {
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; ++i) t.GetChild(i).gameObject.SetActive(state);
    }

    public static void SetLayer(GameObject go, int layer)
    {
        go.layer = layer;
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; ++i) SetLayer(t.GetChild(i).gameObject, layer);
    }
}

public static class NGUIMath
{
    // Where the pivot sits in a rectangle: (0, 0) bottom left, (1, 1) top right.
    public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
    {
        int i = (int)pv;
        return new Vector2((i % 3) * 0.5f, 1f - (i / 3) * 0.5f);
    }

    public static int RepeatIndex(int val, int max)
    {
        if (max < 1) return 0;
        return ((val % max) + max) % max;
    }

    public static Bounds CalculateRelativeWidgetBounds(Transform trans)
    {
        return CalculateRelativeWidgetBounds(trans, trans, false, true);
    }

    // The bounds of content's widgets in relativeTo's space.
    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, bool considerInactive, bool considerChildren)
    {
        List<UIWidget> widgets = new List<UIWidget>();
        if (considerChildren) widgets.AddRange(content.GetComponentsInChildren<UIWidget>(considerInactive));
        else if (content.GetComponent<UIWidget>() != null) widgets.Add(content.GetComponent<UIWidget>());
        bool any = false;
        Bounds b = new Bounds(Vector3.zero, Vector3.zero);
        foreach (UIWidget w in widgets)
        {
            if (!considerInactive && !w.enabled) continue;
            Bounds wb = w.CalculateBounds();
            for (int c = 0; c < 4; ++c)
            {
                Vector3 local = new Vector3(c % 2 == 0 ? wb.min.x : wb.max.x, c < 2 ? wb.min.y : wb.max.y, 0f);
                Vector3 p = relativeTo.InverseTransformPoint(w.transform.TransformPoint(local));
                if (!any) { b = new Bounds(p, Vector3.zero); any = true; }
                else b.Encapsulate(p);
            }
        }
        return b;
    }
}

public static class RealTime
{
    public static float time { get { return Time.realtimeSinceStartup; } }
}
