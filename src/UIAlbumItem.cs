/*
 * Snaps the owning album to a page when a press on this item is released, based on how far the
 * container has moved from this item's own position.
 */
using UnityEngine;
using Holoville.HOTween;

public class UIAlbumItem : MonoBehaviour
{
	public int Index;
	
	public UIAlbumContainer AlbumContainer;
	
	public int MyPosition;
	
	private void Start()
	{
		// Container x at which this item is shown, e.g. index 2 with size 600 gives -1200.
		MyPosition = -Index * AlbumContainer.AlbumItemSize;
	}
	
	private void OnDragStart()
	{
		if (AlbumContainer.DragStartHandler != null)
		{
			AlbumContainer.DragStartHandler();
		}
	}
	
	private void OnDrag(Vector2 delta)
	{
	}
	
	void OnPress(bool isDown)
	{
		if (!isDown)
		{
			BJDebug.LogCR("index now: "+Index);
			float now = AlbumContainer.transform.localPosition.x;
			// Example: MyPosition -1200, RangeSize 100, release at -1050; the gap of 150 reaches
			// the range and x is greater, so index 1 is chosen and the container tweens to -600.
			if (Mathf.Abs(now - MyPosition) >= AlbumContainer.RangeSize)
			{
				int index;
				if (now > MyPosition)
				{
					index = Index - 1;
				}
				else
				{
					index = Index + 1;
				}
				// At either end the clamp can return the current index, and ChangeHandler is still
				// called with it.
				index = Mathf.Clamp(index, 0, AlbumContainer.ItemList.Count - 1);
				
				if (AlbumContainer.Force)
				{
					HOTween.To(AlbumContainer.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(-index*AlbumContainer.AlbumItemSize, 0, 0)));
				}
				if (AlbumContainer.ChangeHandler != null)
				{
					AlbumContainer.ChangeHandler(index);
				}
			}
			else if (AlbumContainer.Force)
			{
				HOTween.To(AlbumContainer.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(MyPosition, 0, 0)));
			}
			
			if (AlbumContainer.DragEndHandler != null)
			{
				AlbumContainer.DragEndHandler();
			}
		}
	}
}
