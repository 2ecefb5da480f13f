/*
 * Snaps the transform to fromVe3 and tweens it to toVe3 with EaseOutQuad over delay seconds,
 * calling onFinish from the sequence's completion.
 */
using UnityEngine;
using Holoville.HOTween;

public class TweenPosAnim : UIAniAction
{
	public float delay;
	public Vector3 fromVe3;
	public Vector3 toVe3;
	
	public override void PlayAnim(SystemDelegate.VoidDelegate onFinish = null)
	{
		this.transform.localPosition = fromVe3;
		
		Sequence playAnim = new Sequence(new SequenceParms().OnComplete(() => {
			if (onFinish != null)
			{
				onFinish();
			}
		}));
		
		playAnim.Append(HOTween.To(this.transform, delay, new TweenParms().Prop("localPosition", toVe3).Ease(EaseType.EaseOutQuad)));
		
		playAnim.Play();
	}
}
