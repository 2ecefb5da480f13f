/*
 * Two OpenItem animations: OpenMoveItem moves its transform by moveDistance with the configured
 * ease, and DropAnimItem moves it there and back within the same total duration.
 */
using UnityEngine;
using Holoville.HOTween;

public class DropAnimItem : OpenMoveItem
{
	public override void PlayAnim()
	{
		Sequence ss = new Sequence();
		// Both targets are read before the sequence plays, so the second step returns to the
		// position at the call; each half takes duration/2 with EaseOutQuad.
		ss.Append(HOTween.To(this.transform, duration/2f, new TweenParms().Prop("localPosition", this.transform.localPosition + moveDistance).Ease(EaseType.EaseOutQuad)));
		ss.Append(HOTween.To(this.transform, duration/2f, new TweenParms().Prop("localPosition", this.transform.localPosition).Ease(EaseType.EaseOutQuad)));
		ss.Play();
	}
}

public class OpenMoveItem : OpenItem
{
	public Vector3 moveDistance = new Vector3(0, -20, 0);
	
	public override void PlayAnim()
	{
		HOTween.To(this.transform, duration, new TweenParms().Prop("localPosition", this.transform.localPosition + moveDistance).Ease(easeType));
	}
}
