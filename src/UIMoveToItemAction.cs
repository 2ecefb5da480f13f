/*
 * Scrolls a list so that a given item sits near the middle of the view, tweening the helper's
 * MoveTo value. Init measures the item size and row count from the container, unless isUseItemSize
 * says to use the inspector values. It then derives how many items fit in one view. Items in the
 * first half-page leave the view at the start, and items near the end are clamped.
 */
using UnityEngine;
using Holoville.HOTween;

[RequireComponent(typeof(UIScrollViewMoveHelper))]
public class UIMoveToItemAction : MonoBehaviour
{
    public GameObject container;
    public bool isUseItemSize;
    public float itemSize;
    public float pageItemCount_;
    private UIScrollViewMoveHelper moveHelper_;

    public int listCount_;
    public float time = 0.5f;

    private void Init()
    {
        // In this mode itemSize and listCount_ come from the inspector.
        if (isUseItemSize)
        {
            InitPageItemCount();
            return;
        }

        if (container == null)
            container = transform.GetChild(0).gameObject;
        itemSize = NGUIUtility.GetItemSize(container);
        listCount_ = NGUIUtility.GetListRowCount(container);
        BJDebug.Log("list Count is " + listCount_);
        InitPageItemCount();
    }

    private void InitPageItemCount()
    {
        moveHelper_ = gameObject.GetComponent<UIScrollViewMoveHelper>();
        moveHelper_.Init();
        pageItemCount_ = moveHelper_.GetScrollViewSize() / itemSize;
    }

    public void MoveToIndex(int itemIndex)
    {
        Init();
        float move = 0;
        // With itemSize 100 and a 400-unit view, a page holds 4 items. Index 1 gives move 0. With
        // listCount_ 10, index 9 stays at (int)(10 - 2) + 1 = 9, so move = 900 - 200 = 700.
        if (itemIndex < pageItemCount_ / 2)
        {
            move = 0;
        }
        else
        {
            if (itemIndex > listCount_ - pageItemCount_ / 2)
            {
                itemIndex = (int)(listCount_ - pageItemCount_ / 2) + 1;
            }
            move = itemSize * itemIndex - moveHelper_.GetScrollViewSize() / 2;
        }
        HOTween.To(moveHelper_, time, new TweenParms().Prop("MoveTo", move)).Play();
    } 
}
