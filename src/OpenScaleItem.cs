/*
 * Holds the transform at fromScale from Start and, when PlayAnim is called, tweens it to toScale
 * after delay seconds.
 */
using UnityEngine;
using Holoville.HOTween;

public class OpenScaleItem : OpenItem
{
	public Vector3 fromScale = new Vector3(0, 0, 0);
	
	public Vector3 toScale = Vector3.one;
	
	private void Start()
	{
		this.transform.localScale = fromScale;
	}
	
	public override void PlayAnim()
	{
		HOTween.To(this.transform, duration, new TweenParms().Delay(delay).Prop("localScale", toScale).Ease(easeType));
	}
}
