/*
 * Pages a scroll view through equally sized album items. Init tags each UIDragScrollView child
 * with a UIAlbumItem that knows its index and this container. Those items snap the container on
 * release and call the handlers stored here. Update clamps the container's x between RightestPos
 * and 0 unless the matching CanDrag flag allows overshoot.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

[RequireComponent(typeof(UIScrollView))]
public class UIAlbumContainer : MonoBehaviour
{
	public List<UIDragScrollView> ItemList;
	
	public int IndexNow;
	/// <summary>
	/// Distance in local x that a release must lie from the pressed item's position to switch
	/// pages; read by UIAlbumItem.
	/// </summary>
	public int RangeSize;
	public int AlbumItemSize;
	
	// 能不能滑到最左边
	public bool CanDragLeftest;
	public bool CanDragRightest;
	public bool Force = true;
	
	public Vector3 RightestPos{ get; private set; }
	
	public EventDelegate.Callback DragStartHandler;
	public SystemDelegate.IntDelegate ChangeHandler;
	public EventDelegate.Callback DragEndHandler;
	
	public void Init()
	{
		// Children are appended, so calling Init again duplicates entries and adds another
		// UIAlbumItem to each object.
		ItemList.AddRange(GetComponentsInChildren<UIDragScrollView>());
		
		for (int i = 0, max = ItemList.Count; i < max; i++)
		{
			UIAlbumItem item = ItemList[i].gameObject.AddComponent<UIAlbumItem>();
			item.Index = i;
			item.AlbumContainer = this;
		}
		
		// Container x with the last item shown, e.g. 4 items of size 600 give -1800.
		RightestPos = ItemList.Count == 0 ? Vector3.zero : new Vector3(-(ItemList.Count - 1) * AlbumItemSize, 0, 0);
	}
	
	public void ShowItemByIndex(int index)
	{
		if (ItemList == null || ItemList.Count == 0)
		{
			return;
		}
		IndexNow = index;
		this.transform.localPosition = new Vector3(-index * AlbumItemSize, 0, 0);
	}
	
	void OnPress(bool isDown)
	{
		if (!isDown)
		{
			BJDebug.LogCR("index now: "+IndexNow);
		}
	}
	
	void Update()
	{
		if (!CanDragLeftest)
		{
			if (this.transform.localPosition.x >= 0)
			{
				this.transform.localPosition = Vector3.zero;
				return;
			}
		}
		if (!CanDragRightest)
		{
			if (this.transform.localPosition.x <= RightestPos.x)
			{
				this.transform.localPosition = RightestPos;
			}
		}
	}
}
