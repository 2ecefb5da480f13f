/*
 * Loops a click hint with HOTween: it slides to TargetPos over PlayTime, moves to ChangePos over
 * 0.5 s and switches to the click sprite, holds there 0.5 s, then restores the normal sprite and
 * repeats until OnDestroy kills the sequence.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class GuideClickAnim : UIAniAction
{
	public Vector3 TargetPos;
	public Vector3 ChangePos;
	public UISprite normal;
	public UISprite click;
	public float PlayTime;

	Sequence playAction;

	void Start ()
	{
		PlayAnim ();
	}

	public override void PlayAnim (SystemDelegate.VoidDelegate onFinish = null)
	{
		playAction = new Sequence (new SequenceParms ().Loops (-1, LoopType.Restart));
		playAction.Append (HOTween.To (gameObject.transform, PlayTime, new TweenParms ().Prop ("localPosition", TargetPos).Ease (EaseType.EaseInBack)));
		playAction.Append (HOTween.To (gameObject.transform, 0.5f, new TweenParms ()
		                              .Prop ("localPosition", ChangePos).Ease (EaseType.EaseInBack).OnComplete (CompleteCallBack)));

		// Tweening to ChangePos again only holds the click sprite for half a second before the
		// reset.
		playAction.Append (HOTween.To (gameObject.transform, 0.5f, new TweenParms ().Prop ("localPosition", ChangePos).Ease (EaseType.EaseInBack)));
		playAction.AppendCallback (RestartCallBack);

		playAction.Play ();
	}

	void CompleteCallBack ()
	{
		normal.gameObject.SetActive (false);
		click.gameObject.SetActive (true);
	}

	void RestartCallBack ()
	{
		normal.gameObject.SetActive (true);
		click.gameObject.SetActive (false);
	}

	void OnDestroy ()
	{
		if (playAction != null) {
			HOTween.Kill (playAction);
		}
	}
}
