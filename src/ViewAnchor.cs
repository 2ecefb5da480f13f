/*
 * Pins an object to a fixed viewport point of a camera. SetViewPos records the current viewport
 * position, and SetPosition moves the object back to it. Start runs SetPosition once, picking the
 * main or UI camera when none is set.
 */
using UnityEngine;
using System.Collections;

public class ViewAnchor : MonoBehaviour 
{
	public Camera anchorCamera;
	public Vector3 viewPos;
    public bool is3D = true;
	// Use this for initialization
	void Start () 
    {
        if (anchorCamera == null)
        {
            anchorCamera = is3D ? Camera.main : UICamera.mainCamera;
        }

		SetPosition();
	}

    IEnumerator _DelaySet()
    {
        yield return new WaitForSeconds(1);
        SetPosition();
    }

	[ContextMenu("SetViewPos")]
	public void SetViewPos()
	{
		viewPos = anchorCamera.WorldToViewportPoint(transform.position);
        Debug.LogWarning(viewPos);
	}

	[ContextMenu("SetPosition")]
	public void SetPosition()
	{
        // For 2D, the original local z is kept, because ViewportToWorldPoint would change the
        // depth.
        float z = transform.localPosition.z;
		transform.position = anchorCamera.ViewportToWorldPoint(viewPos);

        if (!is3D)
        {
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, z);
        }
	}
}
