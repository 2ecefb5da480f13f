/*
 * Moves a scroll view one page at a time by tweening the helper's MoveTo value. Each call first
 * measures the item size and how many whole items fit in the view. It then takes the current page
 * from the scroll offset, rounding down, and checks the target page against the first or last page
 * before moving.
 */
using UnityEngine;
using Holoville.HOTween;

[RequireComponent(typeof(UIScrollViewMoveHelper))]
public class UIPageHandler : MonoBehaviour
{
    public GameObject container;
    private UIScrollViewMoveHelper moveHelper_;
    private int pageItemCount_;
    private float itemSize_;
    public float time = 0.5f;

    private void InitPageItemCount()
    {
        moveHelper_ = gameObject.GetComponent<UIScrollViewMoveHelper>();
        moveHelper_.Init();
        itemSize_ = NGUIUtility.GetItemSize(container);
        // The result is truncated; for example, a 450-unit view with 100-unit items gives 4 items
        // per page.
        pageItemCount_ = (int)(moveHelper_.GetScrollViewSize() / itemSize_);
    }

    public void OnPrePage()
    {
        InitPageItemCount();
        int curPage = (int)(moveHelper_.MoveTo / itemSize_ / pageItemCount_);
        int targetPage = curPage - 1;
        if (targetPage < 0)
            return;
        MoveToPage(targetPage);
    }

    public void OnNextPage()
    {
        InitPageItemCount();
        float curPage = (int)(moveHelper_.MoveTo / itemSize_ / pageItemCount_);
        float row = NGUIUtility.GetListRowCount(container);
        int targetPage = (int)(curPage) + 1;
        // With 10 rows and 4 items per page, MaxPage = ceil(2.5) - 1 = 2.
        int MaxPage = Mathf.CeilToInt(row / pageItemCount_) - 1;
        if (targetPage > MaxPage)
            return;
        MoveToPage(targetPage);
    }

    private void MoveToPage(int targetPage)
    {
        // Page 2 with 4 items per page and 100-unit items moves to 800.
        float move = targetPage * pageItemCount_ * itemSize_;
        HOTween.To(moveHelper_, time, new TweenParms().Prop("MoveTo", move)).Play();
    }
}
