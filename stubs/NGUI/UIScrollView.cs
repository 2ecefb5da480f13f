// Stands in for NGUI's UIScrollView, UIDragScrollView, SpringPanel, UICenterOnChild and UICenterOnClick: they move a clipped panel over its content.
using UnityEngine;

/// <summary>
/// Unlike NGUI's scroll view, this stub takes no press, drag or scroll-wheel input and has no
/// momentum, so its content moves only through MoveRelative, ResetPosition and SpringPanel.
/// </summary>
public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted, Custom }

    public Movement movement = Movement.Horizontal;
    public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
    /// <summary>
    /// Nothing in this stub reads restrictWithinPanel, whereas NGUI's scroll view uses it to pull
    /// dragged content back inside the panel.
    /// </summary>
    public bool restrictWithinPanel = true;
    UIPanel mPanel;
    Bounds mBounds;
    bool mCalculatedBounds;

    public UIPanel panel { get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; } }

    // The content's widgets in the panel's space, kept until InvalidateBounds.
    public Bounds bounds
    {
        get
        {
            if (!mCalculatedBounds) { mBounds = NGUIMath.CalculateRelativeWidgetBounds(transform); mCalculatedBounds = true; }
            return mBounds;
        }
    }

    public bool canMoveHorizontally { get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; } }
    public bool canMoveVertically { get { return movement == Movement.Vertical || movement == Movement.Unrestricted; } }
    public bool shouldMoveHorizontally { get { return canMoveHorizontally && bounds.size.x > ViewSize().x; } }
    public bool shouldMoveVertically { get { return canMoveVertically && bounds.size.y > ViewSize().y; } }

    Vector2 ViewSize()
    {
        Vector4 clip = panel.finalClipRegion;
        Vector2 size = new Vector2(clip.z, clip.w);
        if (panel.clipping == UIDrawCall.Clipping.SoftClip) size -= panel.clipSoftness * 2f;
        return size;
    }

    public void InvalidateBounds() { mCalculatedBounds = false; }

    public void DisableSpring()
    {
        SpringPanel sp = GetComponent<SpringPanel>();
        if (sp != null) sp.enabled = false;
    }

    // No scroll bars are modelled: only the bounds are brought up to date.
    public void UpdateScrollbars(bool recalculateBounds) { if (recalculateBounds) InvalidateBounds(); }

    // Moves the panel and its clip the other way, so the view stays put and shows other content.
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        panel.clipOffset -= new Vector2(relative.x, relative.y);
    }

    // Lines the content up with the view at contentPivot.
    public void ResetPosition()
    {
        InvalidateBounds();
        DisableSpring();
        Bounds b = bounds;
        Vector4 clip = panel.finalClipRegion;
        Vector2 size = ViewSize();
        Vector2 po = NGUIMath.GetPivotOffset(contentPivot);
        Vector3 offset = new Vector3(
            clip.x - size.x * 0.5f + po.x * size.x - (b.min.x + po.x * b.size.x),
            clip.y - size.y * 0.5f + po.y * size.y - (b.min.y + po.y * b.size.y), 0f);
        if (!canMoveHorizontally) offset.x = 0f;
        if (!canMoveVertically) offset.y = 0f;
        MoveRelative(offset);
    }
}

public class UIDragScrollView : MonoBehaviour
{
    /// <summary>
    /// NGUI's UIDragScrollView passes presses, drags and scroll-wheel turns on to scrollView, but
    /// this stub only holds the reference.
    /// </summary>
    public UIScrollView scrollView;
}

public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    // Each frame the panel closes part of the distance to target; its clip moves the other way.
    void Update()
    {
        Vector3 before = transform.localPosition;
        Vector3 after = Vector3.Lerp(before, target, Mathf.Clamp01(strength * Time.deltaTime));
        bool done = Vector3.Distance(after, target) < 0.1f;
        if (done) after = target;
        transform.localPosition = after;
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null) panel.clipOffset -= new Vector2(after.x - before.x, after.y - before.y);
        if (!done) return;
        enabled = false;
        if (onFinished != null) onFinished();
    }

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}

public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);

    public float springStrength = 8f;
    public OnCenterCallback onCenter;

    public void CenterOn(Transform target)
    {
        UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
        if (panel == null) return;
        SpringTo(panel, target, springStrength);
        if (onCenter != null) onCenter(target.gameObject);
    }

    // Springs the panel so target sits in the middle of its view, along the axes its scroll view moves.
    internal static void SpringTo(UIPanel panel, Transform target, float strength)
    {
        Vector4 clip = panel.finalClipRegion;
        Vector3 offset = panel.cachedTransform.InverseTransformPoint(target.position) - new Vector3(clip.x, clip.y, 0f);
        offset.z = 0f;
        UIScrollView sv = panel.GetComponent<UIScrollView>();
        if (sv != null && !sv.canMoveHorizontally) offset.x = 0f;
        if (sv != null && !sv.canMoveVertically) offset.y = 0f;
        SpringPanel.Begin(panel.cachedGameObject, panel.cachedTransform.localPosition - offset, strength);
    }
}

public class UICenterOnClick : MonoBehaviour
{
    public void OnClick()
    {
        UICenterOnChild center = NGUITools.FindInParents<UICenterOnChild>(gameObject);
        UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
        if (center != null && center.enabled) center.CenterOn(transform);
        else if (panel != null && panel.clipping != UIDrawCall.Clipping.None) UICenterOnChild.SpringTo(panel, transform, 10f);
    }
}
