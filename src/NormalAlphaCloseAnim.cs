/*
 * Fades this object's UIPanel to alpha 0 over duration seconds with HOTween, then calls onFinish
 * if one was given.
 */
using UnityEngine;
using Holoville.HOTween;
using static SystemDelegate;
public class NormalAlphaCloseAnim : UIAniAction {
	
	public float duration;
	
	public override void PlayAnim(VoidDelegate onFinish = null)
	{
		// Requires a UIPanel on the same object.
		HOTween.To(GetComponent<UIPanel>(), duration,
		           new TweenParms().Prop("alpha", 0)
		           .OnComplete(
			()=>
			{
				if(onFinish != null)
				{
					onFinish();
				}

			}));
	}
}
