/*
 * Orbits the camera around a target. Yaw, pitch and distance move toward their targets in every
 * Update, using smoothing functions. A twist gesture changes the target yaw, an entry coroutine
 * steps the target distance inward, and MoveToTarget sets yaw and distance from two transforms.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class CameraOrbit : MonoBehaviour
{ 
	public Transform target;
	public float targetX = 0.0f;
	public float targetY = 0.0f;
	/// <summary>
	/// The distance that distance is smoothed toward in Update.
	/// </summary>
	private float targetDistance = 0.0f;
	
	public Vector3 pivotOffset = Vector3.zero;
    public float enterDistance = 20.0f;
	public float enterZSpeed = 5.0f;
	public float distance = 10.0f;
    public float minDistance = 2.0f;
    public float maxDistance = 15.0f;
    public float zoomSpeed = 1.0f;
    public float pinchZoomSensitivity = 1.0f;

    public float xSpeed = 250.0f;
	public float ySpeed = 120.0f;
	public bool allowYTilt = true;
	public float yMinLimit = 30f;
	public float yMaxLimit = 80f;

	private float x = 0.0f;
	private float y = 0.0f;

    /// <summary>
    /// Velocity state that SmoothDamp and SmoothDampAngle carry between frames; each must stay a
    /// field.
    /// </summary>
    private float xVelocity = 1f;
    private float yVelocity = 1f;
    private float zoomVelocity = 0.5f;

    void Start()
    {
        Vector3 angles = transform.eulerAngles;
        targetX = x = angles.y;
        targetY = y =  ClampAngle(angles.x, yMinLimit, yMaxLimit); 
        targetDistance = distance;
        StartCoroutine(EnterSceneCameraMove());
    }

	IEnumerator EnterSceneCameraMove()
	{
        yield return new WaitForSeconds(0.5f);
        // Steps in by enterZSpeed every 0.3 s while above enterDistance and may overshoot: 32 → 27
        // → 22 → 17. If the start distance is already at or below enterDistance, nothing changes.
        while (targetDistance - enterDistance > 0)
		{
            targetDistance -= enterZSpeed;
			
			yield return new WaitForSeconds(0.3f);
		}
    }

	void OnTwist1(TwistGesture gesture)
	{
		if (!CanFingerHandle())
		{
            return;
		}
		// The twist changes only the target yaw; Update eases toward it over about 0.3 s.
		targetX += gesture.DeltaRotation * xSpeed * 0.02f;
	}

	void Update()
	{
		x = Mathf.SmoothDampAngle(x, targetX, ref xVelocity, 0.3f);
		if (allowYTilt) {
			y = Mathf.SmoothDampAngle(y, targetY, ref yVelocity, 0.3f);
		} else {
			// Without tilt the pitch snaps straight to targetY.
			y = targetY;
		}

		Quaternion rotation = Quaternion.Euler(y, x, 0);
        distance = Mathf.SmoothDamp(distance, targetDistance, ref zoomVelocity, 1.5f);
		// Places the camera distance units behind the target along its rotated back axis, plus
		// pivotOffset.
		Vector3 position = rotation*new Vector3(0,0,-distance) + target.transform.position + pivotOffset;

        transform.rotation = rotation;
        transform.position = position;
    }

    private bool CanFingerHandle()
    {
        // Ignored over UI or while more than one UI is open.
        return !UICamera.isOverUI && !(UIManager.GetInstance().GetUICount() > 1);
    }
	
	private float ClampAngle(float angle, float min, float max)
	{
		// Wraps by a single turn only, then clamps to the limits.
		if (angle < -360)
			angle += 360;
		if (angle > 360)
			angle -= 360;
		return Mathf.Clamp(angle, min, max);
	}

    public void MoveToTarget(Transform targetTransform, Transform unitTransform, float duration)
    {
        targetX = 0;

        // Removes the current pitch from the offset between the two transforms; the negated local
        // z becomes the new distance, and targetY is left as it is.
        Vector3 delta = (Quaternion.Euler(-y, 0, 0) * (targetTransform.transform.position - unitTransform.position));
        targetDistance = -delta.z;
    }
}
