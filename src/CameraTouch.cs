/*
 * Turns drag gestures into a target point on the XZ plane. Each drag delta is converted to
 * centimetres, inverted, rotated by the camera's yaw and clamped to the bounds of moveArea.
 */
using UnityEngine;

public class CameraTouch : MonoBehaviour
{	
	public Transform target;
	public Transform cameraTarget;
	public Vector2 min_xz=Vector2.zero;
	public Vector2 max_xz=Vector2.zero;
    private Vector3 targetPos_;
    public float speed = 10.0f;

    private bool isDragMove_ = true;
	
	public BoxCollider moveArea = null;
	
	void OnDrag(DragGesture gesture)
	{
        BJDebug.LogCG("Drag.....");
		if (!CanFingerHandle() || !isDragMove_)
		{
			return;
		}
		
		float deltaX = FingerGesturesExtensions.Centimeters(gesture.DeltaMove.x);
		float deltaY = FingerGesturesExtensions.Centimeters(gesture.DeltaMove.y);
		// Dragging right moves the target along -x and dragging up along -z, so the view follows
		// the finger.
		Vector3 deltaPosition = Vector3.forward * -deltaY + Vector3.left * deltaX;
		
		// Scaled by frame time and speed, then added to the current target.
		targetPos_ = Translate(deltaPosition * Time.deltaTime * speed);
		targetPos_ = ConstrainToMoveArea(targetPos_);
	}
	
	private bool CanFingerHandle()
	{
		return !UICamera.isOverUI && !(UIManager.GetInstance().GetUICount() > 1);
	}
	
	private Vector3 Translate(Vector3 pos)
	{
		Vector3 cameraEulerAngles = this.cameraTarget.eulerAngles;
		// Dropping the pitch keeps movement horizontal and aligned with the camera's heading.
		cameraEulerAngles.x = 0;
		return this.targetPos_ + Quaternion.Euler(cameraEulerAngles) * pos;
	}
	
	public Vector3 ConstrainToMoveArea(Vector3 p)
	{
		// Without a moveArea the point is left unclamped; y is never clamped.
		if (moveArea)
		{
			Vector3 minPoint = moveArea.bounds.min;
			Vector3 maxPoint = moveArea.bounds.max;
			
			p.x = Mathf.Clamp(p.x, minPoint.x, maxPoint.x);
			p.z = Mathf.Clamp(p.z, minPoint.z, maxPoint.z);
		}
		
		return p;
	}
}
