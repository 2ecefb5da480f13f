// Stands in for NGUI's UIGrid, UITable and UIWrapContent: lay out children in cells, rows and columns, or reuse them as a list scrolls.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public delegate void OnReposition();
    public enum Arrangement { Horizontal, Vertical }
    public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive;
    public OnReposition onReposition;
    public System.Comparison<Transform> onCustomSort;
    bool mReposition;

    public bool repositionNow { set { if (value) mReposition = true; } }

    void Start() { Reposition(); }
    void Update() { if (mReposition) Reposition(); }

    // The children that take a cell, in cell order.
    List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        Transform t = transform;
        for (int i = 0; i < t.childCount; ++i)
        {
            Transform c = t.GetChild(i);
            if (!hideInactive || c.gameObject.activeSelf) list.Add(c);
        }
        switch (sorting)
        {
            case Sorting.Alphabetic: list.Sort((a, b) => string.CompareOrdinal(a.name, b.name)); break;
            case Sorting.Horizontal: list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x)); break;
            case Sorting.Vertical: list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y)); break;
            case Sorting.Custom: if (onCustomSort != null) list.Sort(onCustomSort); break;
        }
        return list;
    }

    // Fills a line of maxPerLine cells (0: one endless line), then the next, and places the block by the pivot.
    public void Reposition()
    {
        mReposition = false;
        List<Transform> list = GetChildList();
        bool horizontal = arrangement == Arrangement.Horizontal;
        int lastCol = 0, lastRow = 0;
        for (int i = 0; i < list.Count; ++i)
        {
            int along = maxPerLine > 0 ? i % maxPerLine : i;
            int across = maxPerLine > 0 ? i / maxPerLine : 0;
            int col = horizontal ? along : across, row = horizontal ? across : along;
            lastCol = Mathf.Max(lastCol, col);
            lastRow = Mathf.Max(lastRow, row);
            // Children jump straight to their cells. NGUI's UIGrid can instead move them there
            // smoothly (animateSmoothly) and keep them within the panel (keepWithinPanel), and
            // this stub has neither.
            list[i].localPosition = new Vector3(col * cellWidth, -row * cellHeight, list[i].localPosition.z);
        }
        Vector2 po = NGUIMath.GetPivotOffset(pivot);
        Vector3 shift = new Vector3(po.x * lastCol * cellWidth, (1f - po.y) * -lastRow * cellHeight, 0f);
        foreach (Transform t in list) t.localPosition -= shift;
        if (onReposition != null) onReposition();
    }
}

public class UITable : MonoBehaviour
{
    public enum Direction { Down, Up }

    public int columns;
    public Direction direction = Direction.Down;
    public Vector2 padding = Vector2.zero;
    public bool hideInactive = true;
    public UIGrid.OnReposition onReposition;
    bool mReposition;

    public bool repositionNow { set { if (value) mReposition = true; } }

    void Start() { Reposition(); }
    void Update() { if (mReposition) Reposition(); }

    // Rows and columns as wide and tall as their largest child's widgets, children in order.
    public void Reposition()
    {
        mReposition = false;
        List<Transform> list = new List<Transform>();
        // Children keep their hierarchy order. NGUI's UITable can sort them before it lays them
        // out.
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform c = transform.GetChild(i);
            if (!hideInactive || c.gameObject.activeSelf) list.Add(c);
        }
        int cols = columns > 0 ? columns : list.Count;
        int rows = cols > 0 ? (list.Count + cols - 1) / cols : 0;
        Bounds[] bounds = new Bounds[list.Count];
        float[] colWidth = new float[Mathf.Max(cols, 1)];
        float[] rowHeight = new float[Mathf.Max(rows, 1)];
        for (int i = 0; i < list.Count; ++i)
        {
            bounds[i] = NGUIMath.CalculateRelativeWidgetBounds(list[i]);
            colWidth[i % cols] = Mathf.Max(colWidth[i % cols], bounds[i].size.x);
            rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], bounds[i].size.y);
        }
        float sign = direction == Direction.Down ? -1f : 1f;
        for (int i = 0; i < list.Count; ++i)
        {
            float x = padding.x, y = padding.y;
            for (int c = 0; c < i % cols; ++c) x += colWidth[c] + padding.x * 2f;
            for (int r = 0; r < i / cols; ++r) y += rowHeight[r] + padding.y * 2f;
            Bounds b = bounds[i];
            float top = direction == Direction.Down ? b.max.y : b.min.y;
            list[i].localPosition = new Vector3(x - b.min.x, sign * y - top, list[i].localPosition.z);
        }
        if (onReposition != null) onReposition();
    }
}

public class UIWrapContent : MonoBehaviour
{
    public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

    public int itemSize = 100;
    // Limits of the real index; equal limits mean no limit.
    public int minIndex;
    public int maxIndex;
    public OnInitializeItem onInitializeItem;
    UIPanel mPanel;
    bool mHorizontal;
    List<Transform> mChildren = new List<Transform>();

    void Start()
    {
        SortAlphabetically();
        if (mPanel != null) mPanel.onClipMove = p => WrapContent();
    }

    void Cache()
    {
        mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
        UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
        mHorizontal = sv != null && sv.movement == UIScrollView.Movement.Horizontal;
    }

    // Children in name order, one item apart from the origin, each told its index.
    public void SortAlphabetically()
    {
        Cache();
        mChildren.Clear();
        for (int i = 0; i < transform.childCount; ++i) mChildren.Add(transform.GetChild(i));
        mChildren.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        for (int i = 0; i < mChildren.Count; ++i)
        {
            Transform t = mChildren[i];
            t.localPosition = mHorizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
            UpdateItem(t, i);
        }
    }

    // A child that has left the panel's view by more than half the list moves to the other end and is told its new index.
    public void WrapContent()
    {
        if (mPanel == null || mChildren.Count == 0) return;
        Vector4 clip = mPanel.finalClipRegion;
        Vector3 center = transform.InverseTransformPoint(mPanel.cachedTransform.TransformPoint(new Vector3(clip.x, clip.y, 0f)));
        float extent = itemSize * mChildren.Count * 0.5f;
        // No item is ever hidden. NGUI's UIWrapContent, with cullContent on, deactivates items
        // that lie outside the panel's clip region.
        for (int i = 0; i < mChildren.Count; ++i)
        {
            Transform t = mChildren[i];
            Vector3 pos = t.localPosition;
            float d = mHorizontal ? pos.x - center.x : pos.y - center.y;
            if (Mathf.Abs(d) <= extent) continue;
            float move = d < 0f ? extent * 2f : -extent * 2f;
            if (mHorizontal) pos.x += move; else pos.y += move;
            int real = Mathf.RoundToInt((mHorizontal ? pos.x : pos.y) / itemSize);
            if (minIndex != maxIndex && (real < minIndex || real > maxIndex)) continue;
            t.localPosition = pos;
            UpdateItem(t, i);
        }
    }

    void UpdateItem(Transform t, int wrapIndex)
    {
        if (onInitializeItem == null) return;
        Vector3 pos = t.localPosition;
        onInitializeItem(t.gameObject, wrapIndex, Mathf.RoundToInt((mHorizontal ? pos.x : pos.y) / itemSize));
    }
}
