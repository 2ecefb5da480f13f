/*
 * Virtualised NGUI grid in a scroll view. Only indices inside the clip region plus a cache margin
 * have child items. Items that leave that range are deactivated into a queue and reused for newly
 * visible indices. Clip moves, Resize, MoveToIndex, MoveBy and UpdateItems only raise a flag, and
 * LateUpdate then runs one RepositionItems pass. Each pass works from GetOffset, the panel's
 * distance from the scroll position of index 0. It places item i by its line and slot and calls
 * onInitializeItem to fill it for that index.
 */
using System.Collections.Generic;
using UnityEngine;

public class UITableEx : MonoBehaviour
{
    public int count;
    public int columns;
    public GameObject itemPrefab;
    public Vector2 itemSize;

    /// <summary>
    /// Extra distance kept beyond each edge of the clip region when choosing which indices get
    /// items.
    /// </summary>
    public float cache = 100;
    public Vector2 padding = Vector2.zero;

    protected UIPanel mPanel;
    protected UIScrollView mScroll;
    protected Transform mTrans;
    /// <summary>
    /// While false, the next pass skips its early return and refills every kept item; that pass
    /// then sets it true.
    /// </summary>
    public bool initDone;

    protected bool mReposition;
    private bool mRepositonLock;

    public System.Action<GameObject, int> onInitializeItem;

    private Queue<Transform> reusableItems = new Queue<Transform>();
    /// <summary>
    /// Sorted by index so the first and last keys give the range already filled.
    /// </summary>
    private SortedList<int, Transform> children = new SortedList<int, Transform>();

    public bool repositionNow { set { if (value) mReposition = true; } }

    public bool isDebug;

    private bool showAni;
    public System.Action<GameObject, int> onInitializeItemFirstAni;

    protected virtual void OnMove(UIPanel panel) { repositionNow = true; }

    protected virtual void Start()
    {
        Init();
        ResetPosition();
    }

    protected virtual void Init()
    {
        if (mPanel != null) return;
        mTrans = transform;
        mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
        mScroll = NGUITools.FindInParents<UIScrollView>(gameObject);
        // Scrolling moves the panel clip, which queues a reposition for the next LateUpdate.
        mPanel.onClipMove = OnMove;
    }

    protected virtual void LateUpdate()
    {
        if (mReposition) Reposition();
    }

    [ContextMenu("Reposition")]
    public virtual void Reposition()
    {
        // The lock stops a callback that sets repositionNow and calls Reposition during a pass
        // from starting a nested pass.
        if (mRepositonLock || !mReposition) return;
        mReposition = false;
        mRepositonLock = true;
        RepositionItems();
        mRepositonLock = false;
    }

    protected void RepositionItems()
    {
        bool isVertical = mScroll.movement == UIScrollView.Movement.Vertical;

        var rc = GetRC();
        var itemSizeP = new Vector2(itemSize.x + padding.x, itemSize.y + padding.y);
        var clipRegion = mPanel.finalClipRegion;
        var scrollPos = GetScrollPositionByIndex(0);
        var offset = GetOffset();
        var maxMomen = GetMaxMomentumum();

        // After the first pass, nothing is rebuilt while the offset lies more than cache before
        // the start or beyond the far end of the scroll range.
        if (initDone)
        {
            if (isVertical)
            {
                if (offset.y + cache < 0 ||
                    offset.y + scrollPos.y - cache > maxMomen.y)
                    return;
            }
            else
            {
                if (offset.x - cache > 0 ||
                    offset.x + scrollPos.x + cache < maxMomen.x)
                    return;
            }
        }

        // The first and last visible indices
        int x = Mathf.Max(0, Mathf.FloorToInt((offset.y - cache) / itemSizeP.y) * (int)rc.x);
        // Example: stride 110, cache 100, offset.y 500, clip height 400, 3 per line gives first
        // floor(400/110)=3 lines times 3 = 9 and last ceil(1000/110)=10 lines times 3 minus 1 =
        // 29, capped at count - 1.
        int y = Mathf.Min(count - 1, Mathf.CeilToInt((offset.y + clipRegion.w + cache) / itemSizeP.y) * (int)rc.x - 1);

        if (!isVertical)
        {
            // Horizontal content moves toward negative x, so the offset is negated before dividing
            // by the stride.
            x = Mathf.Max(0, Mathf.FloorToInt((-offset.x - cache) / itemSizeP.x) * (int)rc.x);
            y = Mathf.Min(count - 1, Mathf.CeilToInt((-offset.x + clipRegion.z + cache) / itemSizeP.x) * (int)rc.x - 1);
        }

        // With count 0, y is -1 and x becomes -1, so the loop below places nothing.
        x = Mathf.Min(x, y);

        var shouldRemove = new List<int>();
        foreach (var idx in children.Keys)
        {
            shouldRemove.Add(idx);
        }

        for (int i = shouldRemove.Count - 1; i >= 0; --i)
        {
            int index = shouldRemove[i];
            if (index < x || index > y)
            {
                Enqueue(children[index]);
                children.Remove(index);
            }
            else if (!this.initDone)
            {
                // After Resize or UpdateItems the data behind kept items may have changed, so they
                // are filled again.
                OnInitItem(children[index], index);
            }
        }

        this.initDone = true;

        // count + 1 lies above every valid index, so with no kept items no index is skipped.
        int minidx = count + 1;
        int maxidx = count + 1;
        if (children.Count > 0)
        {
            minidx = children.Keys[0];
            maxidx = children.Keys[children.Count - 1];
        }

        for (int i = x; i <= y && i >= 0; i++)
        {
            // Each pass leaves children holding exactly indices x to y, so every index between the
            // first and last key already has an item.
            if (i >= minidx && i <= maxidx)
                continue;      
            Transform it = Dequeue();
            children.Add(i, it);
            float row = (float)(i % (int)rc.x);
            float column = (float)(i / (int)rc.x);
            if (!isVertical)
            {
                row = (float)(i / (int)rc.x);
                column = (float)(i % (int)rc.x);
            }
            it.name = i + string.Empty;
            it.localPosition = new Vector2(itemSizeP.x * row, -itemSizeP.y * column);
            OnInitItem(it, i);
        }

        // The first-appearance animation callback therefore fires only in the pass following
        // Resize with isShowAnim true.
        showAni = false;

    }

    private void Enqueue(Transform tf)
    {
        reusableItems.Enqueue(tf);
        NGUITools.SetActive(tf.gameObject, false);
    }

    private Transform Dequeue()
    {
        Transform res = null;
        if (reusableItems.Count > 0)
        {
            res = reusableItems.Dequeue();
        }
        else
        {
            res = NGUITools.AddChild(gameObject, itemPrefab).transform;
        }
        NGUITools.SetActive(res.gameObject, true);
        return res;
    }

    protected virtual void OnInitItem(Transform item, int index)
    {
        if (index < 0 || index >= count) return;
        if(isDebug)item.GetComponentInChildren<UILabel>().text = index + string.Empty;
        if (onInitializeItem != null)
            onInitializeItem(item.gameObject, index);
        if (showAni && onInitializeItemFirstAni != null)
            onInitializeItemFirstAni(item.gameObject, index);
    }

    [ContextMenu("ResetPosition")]
    public void ResetPosition()
    {
        // A huge spring strength makes the move to the first item finish almost at once.
        MoveToIndex(0, int.MaxValue);
    }

    [ContextMenu("Resize")]
    public void Resize(int num, bool isShowAnim = false)
    {
        this.showAni = isShowAnim;
        this.count = num;
        // The next pass refills all kept items for the new count; the current offset is re-applied
        // and clamped to the new end.
        this.initDone = false;
        MoveBy(GetOffset(), 10);
    }

    public void MoveToIndex(int idx, float speed = 10)
    {
        if (idx < 0) idx = 0;
        if (idx >= count) idx = count - 1;
        InitLocalPosition();
        var scrollPos = (Vector3)GetScrollPositionByIndex(idx);
        var maxMomen = GetMaxMomentumum();
        // Horizontal content scrolls toward negative x and vertical toward positive y, so these
        // clamps stop at the far end.
        if (scrollPos.x < maxMomen.x)
            scrollPos.x = maxMomen.x;

        if (scrollPos.y > maxMomen.y)
            scrollPos.y = maxMomen.y;

        SpringPanel.Begin(mPanel.cachedGameObject, scrollPos, speed);
        repositionNow = true;
    }

    public void MoveBy(Vector2 offset, float speed = 10)
    {
        InitLocalPosition();
        var scrollPos = GetScrollPositionByIndex(0) + offset;     
        var maxMomen = (Vector2)GetMaxMomentumum();
        if (scrollPos.x < maxMomen.x)
            scrollPos.x = maxMomen.x;

        if (scrollPos.y > maxMomen.y)
            scrollPos.y = maxMomen.y;
        SpringPanel.Begin(mPanel.cachedGameObject, scrollPos, speed);
        repositionNow = true;
    }

    public void InitLocalPosition()
    {
        Init();
        var itemSizeP = new Vector2(itemSize.x + padding.x, itemSize.y + padding.y);
        var rc = GetRC();
        var localPos = transform.localPosition;
        if (mScroll.movement == UIScrollView.Movement.Horizontal)
        {
            localPos.x = 0;
            // Items span 0 to rc.x - 1 strides across the cross axis, so shifting by half that
            // span centres them; 3 per line with stride 110 gives x = -110, putting slots at -110,
            // 0 and 110.
            localPos.y = (rc.x - 1) * itemSizeP.y * 0.5f;
        }
        else if (mScroll.movement == UIScrollView.Movement.Vertical)
        {
            localPos.x = (1 - rc.x) * itemSizeP.x * 0.5f;
            localPos.y = 0;
        }

        transform.localPosition = localPos;
    }

    public Vector2 GetScrollPositionByIndex(int idx)
    {
        InitLocalPosition();

        var clipRegion = mPanel.finalClipRegion;

        if (mPanel.clipping == UIDrawCall.Clipping.SoftClip)
        {
            // Soft clipping fades at both edges, so twice the softness is removed from the usable
            // size.
            clipRegion.z -= mPanel.clipSoftness.x * 2f;
            clipRegion.w -= mPanel.clipSoftness.y * 2f;
        }

        var bx = clipRegion.z * 0.5f;
        var by = clipRegion.w * 0.5f;

        var target = mPanel.cachedTransform.localPosition;
        var rc = GetRC();
        idx /= (int)rc.x;
        var itemSizeP = new Vector2(itemSize.x + padding.x, itemSize.y + padding.y);

        if (mScroll.canMoveHorizontally)
        {
            target.x += clipRegion.x - bx + itemSize.x * 0.5f;
            target.x -= itemSizeP.x * idx;
        }

        if (mScroll.canMoveVertically)
        {
            target.y += clipRegion.y + by - itemSize.y * 0.5f;
            target.y += itemSizeP.y * idx;
        }

        return (Vector2)target;
    }

    public void UpdateItems()
    {
        this.initDone = false;
        this.repositionNow = true;
    }

    ///row and column
    ///return Vector2.x = row ;Vector2.y = column
    public Vector2 GetRC()
    {       
        // rc.x is items per line and rc.y the line count: count 10 with columns 3 gives (3, 4);
        // columns 0 gives (11, 1), one line.
        var row = columns > 0 ? columns : (count + 1);
        var column = Mathf.CeilToInt((count * 1f) / row);
        return new Vector2(row, column);
    }

    public Vector2 GetSize()
    {
        var clipRegion = mPanel.finalClipRegion;

        if (mPanel.clipping == UIDrawCall.Clipping.SoftClip)
        {
            clipRegion.z -= mPanel.clipSoftness.x * 2f;
            clipRegion.w -= mPanel.clipSoftness.y * 2f;
        }

        return new Vector2(clipRegion.z, clipRegion.w);
    }

    public Vector2 GetOffset()
    {
        Vector2 offset = GetScrollPositionByIndex(0);
        // Distance scrolled from the start: y grows in vertical lists, x goes negative in
        // horizontal ones.
        return (Vector2)mPanel.cachedTransform.localPosition - offset;
    }

    public Vector3 GetMaxMomentumum()
    {
        var rc = GetRC();
        var size = GetSize();
        var itemSizeP = new Vector2(itemSize.x + padding.x, itemSize.y + padding.y);
        var pos = GetScrollPositionByIndex(0);
        float dis = 0;
        if (mScroll.movement == UIScrollView.Movement.Horizontal)
        {
            // The end offset applies only when content is longer than the view; 10 lines of stride
            // 110, view height 400 and padding 10 put the vertical end 690 past the start.
            dis = -(rc.y * itemSizeP.x - size.x) + padding.x;
            if(dis < 0)
                pos.x += dis;
        }

        if (mScroll.movement == UIScrollView.Movement.Vertical)
        {
            dis = rc.y * itemSizeP.y - size.y - padding.y;
            if(dis > 0)
                pos.y += dis;
        }
        return pos;
    }

    protected void DestroyItems()
    {
        foreach (var it in children.Values)
        {
            var go = it.gameObject;
            DestroyImmediate(go);
        }
        // Pooled items still in the queue are destroyed as well.
        foreach (var it in reusableItems)
        {
            if (it != null)
                DestroyImmediate(it.gameObject);
        }
        reusableItems.Clear();
        children.Clear();
    }

    public void RefreshItems(int nCount)
    {
        Debug.Log("refresh count is "+nCount);
        // Destroying first empties the pool, so every visible index is rebuilt from itemPrefab.
        DestroyItems();
        Resize(nCount);

        StartCoroutine(UpdateScrollPosition());
    }

    protected System.Collections.IEnumerator UpdateScrollPosition()
    {
        // Waits past this frame's LateUpdate pass and one more frame before resetting the scroll
        // view.
        yield return new WaitForEndOfFrame();

        if (null != mScroll)
        {
            // 需要再检查一次
            yield return 1;
            mScroll.ResetPosition();
        }
    }
}
