/*
 * A drag-and-drop item that forwards press, drag start, move, release and end to optional
 * callbacks, and divides drag movement by Scale. Get returns the listener on an object, adding one
 * if it is absent.
 */
using UnityEngine;

public class UIDragDropItemListener : UIDragDropItem
{
	public EventNotificationCenter.Callback<bool> onPress;
	public EventNotificationCenter.Callback startDragging;
	public EventNotificationCenter.Callback onDrag;
	public EventNotificationCenter.Callback<GameObject> onDragDropRelease;
	public EventNotificationCenter.Callback onDragDropEnd;
	
	public float Scale = 1f;
	
	protected override void OnPress (bool isPressed)
	{
		base.OnPress (isPressed);
		
		if (this.onPress != null)
		{
			// mPressed is read after the base handler has updated it.
			this.onPress(mPressed);
		}
	}
	
	protected override void OnDragDropMove(Vector2 delta)
	{
		// A positive Scale other than 1 scales the move, e.g. Scale 2 and delta (10,4) move the
		// item by (5,2); zero, negative or 1 use the base move.
		if (Scale > 0 && Mathf.Abs(Scale - 1f) > float.Epsilon)
		{
			this.mTrans.localPosition += (Vector3) (delta / Scale);
		}
		else
		{
			base.OnDragDropMove(delta);
		}
		if (onDrag != null)
		{
			onDrag();
		}
	}
	
	public override void StartDragging()
	{
		base.StartDragging ();
		
		if (startDragging != null)
		{
			startDragging();
		}
	}
	
	protected override void OnDragDropRelease(GameObject surface)
	{
		if (onDragDropRelease != null)
		{
			// The callback runs before the base release handling.
			onDragDropRelease(surface);
		}
		
		base.OnDragDropRelease(surface);
	}
	
	protected override void OnDragDropEnd()
	{
		base.OnDragDropEnd ();
		
		if (this.onDragDropEnd != null)
		{
			this.onDragDropEnd();
		}
	}
	
	public static UIDragDropItemListener Get(GameObject go)
	{
		UIDragDropItemListener listener = go.GetComponent<UIDragDropItemListener>();
		if (listener == null)
		{
			listener = go.AddComponent<UIDragDropItemListener>();
		}
		return listener;
	}
}
