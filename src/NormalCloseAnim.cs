/*
 * Closes a UI by shrinking its transform to zero over 0.3 seconds and, when a UIPanel is present,
 * fading it to 0 over 0.2 seconds.
 */
using UnityEngine;
using static SystemDelegate;

public class NormalCloseAnim : UIAniAction {

	const float scaleTime = 0.3f;
	const float alphaTime = 0.2f;

	public override void PlayAnim(VoidDelegate onFinish = null)
	{
		// EaseInBack pulls slightly outward before it shrinks. onFinish is tied to the end of the
		// scale tween.
		Holoville.HOTween.HOTween.To(transform, scaleTime,
		           new Holoville.HOTween.TweenParms().Prop("localScale", Vector3.zero)
		           .Ease(Holoville.HOTween.EaseType.EaseInBack)
		           .OnComplete(
			()=>
			{
                if (onFinish != null)
                {
                    onFinish();
                }

			}));
		
		UIPanel pl = GetComponent<UIPanel>();
		if(pl != null)
		{   
			// The fade is shorter than the scale, so the panel is fully transparent before
			// onFinish runs.
			TweenAlpha.Begin(gameObject, alphaTime, 0);
		}
	}
}
