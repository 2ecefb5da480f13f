/*
 * Forces the render queue of this object's shared material in the editor as well as in play mode.
 * It does so every frame or, with runOnlyOnce in play mode, a single time from Start.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SZUIRenderQueue : MonoBehaviour
{
	public int renderQueue = 4000;
	public bool runOnlyOnce = false;
	
	void Start()
	{
		Update();
	}
	
	void Update()
	{
		if (GetComponent<Renderer>() != null && GetComponent<Renderer>().sharedMaterial != null)
			GetComponent<Renderer>().sharedMaterial.renderQueue = renderQueue;
		
		if (runOnlyOnce && Application.isPlaying)
		{
			enabled = false;
		}
	}
}
