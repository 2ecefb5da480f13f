/*
 * Listens to the global FingerGestures event and sends tap, drag and long-press gestures to the
 * MultiTouchItem on the selected object. A tap on an object without one goes to MapNodeManager,
 * but only if it hit a mesh collider or an enabled box collider. The handler is removed in
 * OnDestroy.
 */
using UnityEngine;
public class FingerHandler : MonoBehaviour {

	private MultiTouchItem touchItem;
	
	void Start () {
		FingerGestures.OnGestureEvent += FingerGestures_OnGestureEvent;
	}

	void FingerGestures_OnGestureEvent(Gesture gesture)
	{
		// Gestures with no selected object are ignored.
		if (gesture.Selection == null) {
			return;
		}
		
		// Kept per event and may be null; the handlers below then do nothing.
		touchItem = gesture.Selection.GetComponent<MultiTouchItem>();
		
		if (gesture is TapGesture)
		{
			// Forwarded before the collider check, so an item receives the tap even when Hit3D has
			// no collider.
			OnTaped((TapGesture) gesture);

            Collider collider = gesture.Raycast.Hit3D.collider;
            if (collider == null)
            {
                BJDebug.LogCR("【FigherHandler】Hit3D  collider NULL.");
                return;
            }
            BoxCollider coliderBox = collider.GetComponent<BoxCollider>();


			//在地图上点击建筑时TouchItemn通常处理该事件，地图编辑器模式下不存在TouchItem，需要特殊处理
			if (touchItem == null)
			{
				if (gesture.Raycast.Hit3D.collider != null)
				{
                    // A mesh collider or an enabled box collider counts as a map tap.
                    if ((collider.GetComponent<MeshCollider>() != null) //建筑组件上Collider是MeshCollider  
                        || ((coliderBox != null) && (coliderBox.enabled == true)))
                    {
						if (MapNodeManager.Instance!=null) 
						{
							MapNodeManager.Instance.OnTap(gesture);
                        }
                    }
				}
			}
				
		}
		else if (gesture is DragGesture)
		{
			OnDraged((DragGesture) gesture);
		}
		else if (gesture is LongPressGesture)
		{
			OnLongPressed((LongPressGesture) gesture);
		}
    }
	
	void OnDraged(DragGesture gesture)
	{
		if (touchItem != null)
		{
			touchItem.OnDrag(gesture);
		}
	}

	void OnTaped(TapGesture gesture)
	{
		if (touchItem != null)
		{
			touchItem.OnTaped(gesture);
		}
	}

	void OnLongPressed(LongPressGesture gesture)
	{
		if (touchItem != null)
		{
			touchItem.OnLongPressed(gesture);
		}
	}

    void OnDestroy()
	{
		FingerGestures.OnGestureEvent -= FingerGestures_OnGestureEvent;
	}
}
