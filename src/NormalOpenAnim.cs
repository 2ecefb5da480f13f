/*
 * Pops a UI object open by shrinking the target to 1% scale and keeping the panel nearly
 * transparent for one frame. It then grows the target back through a short overshoot sequence and
 * calls onFinish when the sequence ends. The target is this transform when none is assigned. The
 * sequence is kept in a field so OnDestroy can kill it.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class NormalOpenAnim : UIAniAction
{
	private const float time = 0.3f;
	
	private Sequence playAnim;
	
	public Transform target;

	public override void PlayAnim(SystemDelegate.VoidDelegate onFinish = null)
	{
		StartCoroutine(_PlayAnim(onFinish));
	}
	
	private IEnumerator _PlayAnim(SystemDelegate.VoidDelegate onFinish)
	{
		if (target == null)
		{
			target = this.transform;
		}
		target.localScale = Vector3.one * 0.01f;
		
		UIPanel panel = this.GetComponent<UIPanel>();
		if (panel != null)
		{
			panel.alpha = 0.01f;
		}
		
		// Waiting one frame lets the tiny scale and near-zero alpha take effect before the panel
		// turns opaque and the tween starts.
		yield return 1;
		
		if (panel != null)
		{
			panel.alpha = 1f;
		}
		
		playAnim = new Sequence(new SequenceParms());
	
		// With time 0.3 the steps last 0.18 s up to full size, 0.06 s down to 0.98 and 0.06 s back
		// to 1, 0.3 s in all; onFinish hangs on the last step only.
		playAnim.Append(HOTween.To(target, time*0.6f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.Linear)));
		playAnim.Append(HOTween.To(target, time*0.2f, new TweenParms().Prop("localScale", Vector3.one*0.98f).Ease(EaseType.Linear)));
		playAnim.Append(HOTween.To(target, time*0.2f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.Linear).OnComplete(() => {
			if (onFinish != null)
			{
				onFinish();
			}
		})));
		playAnim.Play();
	}
	
	void OnDestroy()
	{
		if (playAnim != null)
		{
			HOTween.Kill(playAnim);
		}
	}
}
