/*
 * Copies one rendered camera frame into tex, then disables itself until enabled again.
 */
using UnityEngine;

public class CameraTextureRender : MonoBehaviour
{
	public RenderTexture tex;

	public void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		Debug.Log("camera render now ");
		Graphics.Blit(source, tex);
		enabled = false;
	}
}
