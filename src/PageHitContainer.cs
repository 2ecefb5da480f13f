/*
 * Builds and drives a row of page indicators. AddChild clones the PageHit template into the grid
 * once per page and indexes the clones by one-based page number. Reposition lays them out and
 * selects page 1, and Toggle moves the Selected sprite from the previous page to the requested
 * one. Clear empties the index and destroys the clones so AddChild can run again.
 */
using UnityEngine;
using System.Collections.Generic;

public class PageHitContainer : MonoBehaviour
{
    public PageHit pageHit;

    public string Normal = "page_normal";
    public string Selected = "page_selected";

    private Dictionary<int, PageHit> pageHitDic = new Dictionary<int, PageHit>();
    private UIGrid grid;

    public bool reverse;

    private PageHit current;

    void Awake()
    {
        grid = GetComponentInChildren<UIGrid>();
        grid.sorting = UIGrid.Sorting.Custom;
        // reverse is read only here, so changing it after Awake does not change the order.
        if (reverse)
        {
            grid.onCustomSort = UIHelper.CompareToReverse;
        }
        else
        {
            grid.onCustomSort = UIHelper.CompareToName;
        }
    }

    public void AddChild(int totalPage)
    {
        GameObject child = null;
        PageHit pageHitChild = null;
        for (int i = 0; i < totalPage; i++)
        {
            child = NGUITools.AddChild(this.grid.gameObject,
               pageHit.gameObject);
            child.SetActive(true);
            // Children are named by zero-based index while Page is one-based, e.g. the third clone
            // is named "2" and is page 3.
            child.name = i.ToString();

            pageHitChild = child.GetComponent<PageHit>();
            pageHitChild.Set(i + 1);
            pageHitChild.SprName = Normal;

            // Dictionary.Add throws on a repeated key, so a second AddChild without Clear in
            // between fails at page 1.
            pageHitDic.Add(pageHitChild.Page, pageHitChild);
        }
    }

    public void Reposition()
    {
        grid.Reposition();

        Toggle(1);
    }

    public void Toggle(int page)
    {
        if (current != null)
        {
            current.SprName = Normal;
        }

        // An unknown page leaves every indicator Normal while current still refers to the old one.
        if (pageHitDic.ContainsKey(page))
        {
            current = pageHitDic[page];
            current.SprName = Selected;
        }
    }

    public void Clear()
    {
        current = null;
        pageHitDic.Clear();
		if (grid != null) {
        	NGUITools.DestroyChildren(grid.transform);
		}
    }
}
