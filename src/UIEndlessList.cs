/*
 * Fills a scroll view from a template in one of two modes. When the item count fits in buildCount,
 * it clones one child per item into a UIGrid and initializes each once. Otherwise it clones
 * buildCount children for a UIWrapContent that recycles them, and OnInitItem maps wrap indices
 * back to item indices. Reposition rebuilds when the list fits or must leave grid mode, and in
 * wrap mode only resets the wrap range. It relies on the direction and callback stored by an
 * earlier Init.
 */
using UnityEngine;

public class UIEndlessList : MonoBehaviour
{
	public int itemSize;
	
	public int buildCount;

	public UIScrollView scrollView;

	public GameObject containerObj;
	
	public UIWrapContent moreContainer;
	
	public UIGrid fewContainer;

	public GameObject preBuildObj;
	
	private SystemDelegate.InitItemDelegate onInitItemImpl_;
	
	private int realCount_;
	
	/// <summary>
	/// True while the UIGrid mode is active.
	/// </summary>
	public bool isGrid_ = false;
	
	private bool isHorizontal_;
	
	public void Init(SystemDelegate.InitItemDelegate onInitItem, int realCount, GameObject preBuildObj)
	{
		this.preBuildObj = preBuildObj;
		Init(onInitItem, realCount);
	}
	
	public void Init(SystemDelegate.InitItemDelegate onInitItem, int realCount)
	{
		onInitItemImpl_ = onInitItem;
		realCount_ = realCount;
		// The template stays hidden; each clone is activated in CreateItem.
		preBuildObj.SetActive(false);
		RepositionNow();
	}
	
	public void Reposition(int realCount)
	{
		this.realCount_ = realCount;
		// Leaving grid mode needs the wrap children built, so it rebuilds; a count that fits is
		// also rebuilt into the grid.
		if (realCount_ > buildCount && isGrid_)
		{
			RepositionNow();
			return;
		}
		if (realCount_ <= buildCount)
		{
			RepositionNow();
			return;
		}
		// Vertical indices run from 0 down to -(count-1), and OnInitItem negates them back. For example, 50
		// items give -49..0. Horizontal indices run from 0 up to count-1.
		moreContainer.minIndex = isHorizontal_ ? 0 : -(realCount_ - 1);
		moreContainer.maxIndex = isHorizontal_ ? realCount_ - 1 : 0;
		moreContainer.SortAlphabetically();
		moreContainer.WrapContent();
	}
	
	private void RepositionNow()
	{
		InitContainer();
		
		// Example: buildCount 10 and realCount 30 build 10 recycled children; realCount 10 or less
		// builds that many grid items, and 0 builds none.
		if (realCount_ > buildCount)
		{
			CreateWrapItems();
			moreContainer.minIndex = isHorizontal_ ? 0 : -(realCount_ - 1);
			moreContainer.maxIndex = isHorizontal_ ? realCount_ - 1 : 0;
			fewContainer.enabled = false;
			moreContainer.enabled = true;
			moreContainer.onInitializeItem = OnInitItem;
			moreContainer.SortAlphabetically();
			isGrid_ = false;
		}
		else
		{
			for (int i=0; i<realCount_; i++)
			{
				GameObject item = CreateItem();
				if (onInitItemImpl_ != null)
				{
					onInitItemImpl_(item, i);
				}
			}
			
			fewContainer.enabled = true;
			moreContainer.enabled = false;
			// Clearing onClipMove removes any handler on the panel's clip movement while the grid
			// is shown.
			scrollView.GetComponent<UIPanel>().onClipMove = null;
			scrollView.restrictWithinPanel = true;
			isGrid_ = true;
			fewContainer.Reposition();
		}
		scrollView.ResetPosition();
	}
	
	private void InitContainer()
	{
		isHorizontal_ = scrollView.movement == UIScrollView.Movement.Horizontal;
		
		if (moreContainer == null)
		{
			moreContainer = containerObj.GetComponent<UIWrapContent>();
		}
		
		if (fewContainer == null)
		{
			fewContainer = containerObj.GetComponent<UIGrid>();
		}
		
		moreContainer.itemSize = itemSize;
		
		if (isHorizontal_)
		{
			fewContainer.cellWidth = itemSize;
		}
		else
		{
			fewContainer.cellHeight = itemSize;
		}
		
		// Each rebuild starts by purging the container's existing children.
		BJUtility.PurgeChildren(moreContainer.gameObject, true, true);
	}
	
	private void CreateWrapItems()
	{
		for (int i=0; i<buildCount; i++)
		{
			GameObject child = CreateItem();
			// Wrap children are named 0 to buildCount-1 for the alphabetical sort that follows.
			child.name = i.ToString();
		}
		moreContainer.SortAlphabetically();
	}
	
	private GameObject CreateItem()
	{
		GameObject child = NGUITools.AddChild(moreContainer.gameObject, preBuildObj);
		child.SetActive(true);
		return child;
	}
	
	private void OnInitItem(GameObject go, int wrapIndex, int realIndex)
	{
		if (onInitItemImpl_ != null)
		{
			// Negates a vertical wrap index back to a 0-based item index; horizontal indices are already 0-based.
			onInitItemImpl_(go, isHorizontal_ ? realIndex : -realIndex);
		}
	}
}
