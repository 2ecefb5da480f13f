/*
 * Keeps a pool of child items under a UIGrid and lays them out. Resize clones itemPrefab until
 * count items exist, names and activates the first count, hides the rest and repositions the grid.
 * onInitializeItem runs for each active item either before layout or, with delayInitialize, after
 * the grid and scroll view have been updated. With centerIfFit, content that fits inside the
 * scroll view's clip region is centered and scrolling is turned off. Otherwise the pivots saved in
 * Awake are put back.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UIGrid))]
public class UIGridEx : MonoBehaviour
{
  // Template for grid items
  public GameObject itemPrefab;

  public UIScrollView scrollView;

  // Whether to center the items if fit
  public bool centerIfFit;

  private UIGrid _grid;

  public UIGrid Grid
  {
    get
    {
      if (_grid == null)
      {
        _grid = GetComponent<UIGrid>();
        // Hiding inactive children keeps pooled items that were switched off from taking cells
        // when Reposition runs.
        _grid.hideInactive = true;
      }

      return _grid;
    }
  }

  private UIWidget widget;

  private UIWidget.Pivot gridPivot;

  private UIWidget.Pivot scrollViewPiovt;

  public SystemDelegate.InitItemDelegate onInitializeItem;

  private List<GameObject> itemList = new List<GameObject>();

  void Awake()
  {
    widget = Grid.GetComponent<UIWidget>();

    if (centerIfFit)
    {
      // The original pivots are saved only when centerIfFit is set, because only then does Resize
      // overwrite them and need values to restore.
      gridPivot = Grid.pivot;

      if (scrollView)
      {
        scrollViewPiovt = scrollView.contentPivot;
      }
    }
  }

  public void SetItemPrefab(GameObject obj)
  {
    itemPrefab = obj;
  }

  public void Resize(int num, bool resetPosition = false, bool delayInitialize = false)
  {
    ResizeItemList(num, resetPosition, delayInitialize);
  }

  private void ResizeItemList(int count, bool resetPosition, bool delayInitialize)
  {
    for (int i = 0; i < count; ++i)
    {
      if (itemList.Count <= i)
      {
        itemList.Add(NGUITools.AddChild(gameObject, itemPrefab));
      }

      // Two-digit zero padding ("00", "01", … "10") makes alphabetic name order match index order
      // for up to 100 items, in case the grid sorts by name.
      itemList[i].name = i.ToString("D2");
      itemList[i].SetActive(true);

      if (!delayInitialize)
      {
        // The delegate is called with no null check here or in the delayed loop, so it must be
        // assigned before any Resize with a count above zero.
        onInitializeItem(itemList[i], i);
      }
    }

    for (int i = count; i < itemList.Count; ++i)
    {
      itemList[i].SetActive(false);
    }

    // The template is deactivated after cloning, so new clones start inactive until the
    // SetActive(true) above.
    itemPrefab.SetActive(false);

    bool isFit = IsFit(count);

    if (centerIfFit)
    {
      Grid.pivot =  isFit ? UIWidget.Pivot.Center : gridPivot;

      if (scrollView)
      {
        scrollView.contentPivot = isFit ? UIWidget.Pivot.Center : scrollViewPiovt;
      }
    }

    Grid.Reposition();

    if (resetPosition)
    {
      if (scrollView != null)
      {
        scrollView.ResetPosition();
      }

      if (widget)
      {
        widget.UpdateAnchors();
      }
    }

    if (scrollView != null &&
      scrollView.panel != null)
    {
      // Disabling the scroll view while everything fits stops the user from dragging content that
      // has nowhere to go.
      scrollView.enabled = !isFit;
    }

    if (delayInitialize)
    {
      for (int i = 0; i < count; ++i)
      {
        onInitializeItem(itemList[i], i);
      }
    }
  }

  public bool IsFit(int count)
  {
    if (scrollView != null)
    {
      if (scrollView.movement == UIScrollView.Movement.Horizontal)
      {
        // Lines needed = ceil(count / max(maxPerLine, 1)). With count 7 and maxPerLine 3 that is 3
        // lines, so 3 * cellWidth is compared with the clip width in z. A maxPerLine of 0 counts
        // as 1, giving one line per item.
        float viewWidth = Grid.cellWidth * Mathf.CeilToInt(count / Mathf.Max(Grid.maxPerLine, 1f));
        return viewWidth <= scrollView.GetComponent<UIPanel>().baseClipRegion.z;
      }
      else if (scrollView.movement == UIScrollView.Movement.Vertical)
      {
        float viewwidth = Grid.cellHeight * Mathf.CeilToInt(count / Mathf.Max(Grid.maxPerLine, 1f));
        return viewwidth <= scrollView.GetComponent<UIPanel>().baseClipRegion.w;
      }
    }

    // With no scroll view, or with unrestricted movement, content never counts as fitting.
    // Centering is then not applied and any scroll view stays enabled.
    return false;
  }

  public GameObject GetItem(int index)
  {
    return itemList.Count > index ? itemList[index] : null;
  }

  /// <summary>
  /// The item leaves the pool without being destroyed or deactivated, so the caller owns it. Later
  /// items shift down one index, and a later Resize clones a replacement.
  /// </summary>
  public GameObject PushItem(int index)
  {
    GameObject item = null;
    if (itemList.Count > index)
    {
      item = itemList[index];
      itemList.RemoveAt(index);
    }
    return item;
  }

  public void SetActive(bool active)
  {
    if (scrollView != null)
    {
      scrollView.gameObject.SetActive(active);
    }
    else
    {
      gameObject.SetActive(active);
    }
  }

  /// <summary>
  /// Destroys every child transform, including any that are not in the pool, and then forgets the
  /// pool.
  /// </summary>
  public void DestroyChildren()
  {
    NGUITools.DestroyChildren(transform);
    itemList.Clear();
  }

  public void ClearItem()
  {
    // Destroys only pooled items, so other children under this object survive.
    for (int i = 0, imax = itemList.Count; i < imax; ++i)
    {
      NGUITools.Destroy(itemList[i]);
    }

    itemList.Clear();
  }

}
