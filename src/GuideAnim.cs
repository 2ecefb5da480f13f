/*
 * Loops a guide hand animation with HOTween: it moves to StartPos while resetting rotation, holds
 * 0.5 s, then switches to the click sprite and shows the icon. It travels through each MidPosGroup
 * point to EndPos, holds for DelayTime, then restores the normal sprite and restarts.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class GuideAnim : UIAniAction
{
	public Vector3 StartPos;
	public Vector3[] MidPosGroup;
	public Vector3 EndPos;
	public UISprite normal;
	public UISprite click;
	public UISprite IconRes;
	public float PlayTime;
	public float DelayTime;

	Sequence playAction;

	void Start ()
	{
		IconRes.gameObject.SetActive (false);
		PlayAnim ();
	}

	public override void PlayAnim (SystemDelegate.VoidDelegate onFinish = null)
	{
		// Loops of -1 repeats the sequence without end; OnDestroy kills it.
		playAction = new Sequence (new SequenceParms ().Loops (-1, LoopType.Restart));

		playAction.Append (HOTween.To (gameObject.transform, PlayTime, new TweenParms ().Prop ("localPosition", StartPos).Ease (EaseType.EaseInBack)
		                              .Prop ("localRotation", Vector3.zero)));

		// A tween to the position it already holds acts as a 0.5 second pause that ends in the
		// click state.
		playAction.Append (HOTween.To (gameObject.transform, 0.5f, new TweenParms ()
		                              .Prop ("localPosition", StartPos).Ease (EaseType.EaseInBack).OnComplete (CompleteCallBack)));

		for (int i = 0; i < MidPosGroup.Length; i++) {
			playAction.Append (HOTween.To (gameObject.transform, PlayTime, new TweenParms ().Prop ("localPosition", MidPosGroup [i]).Ease (EaseType.EaseInSine)));
		}

		playAction.Append (HOTween.To (gameObject.transform, PlayTime, new TweenParms ().Prop ("localPosition", EndPos).Ease (EaseType.EaseInSine)));

		// The same kind of pause, lasting DelayTime at EndPos, before the sprites reset.
		playAction.Append (HOTween.To (gameObject.transform, DelayTime, new TweenParms ().Prop ("localPosition", EndPos).Ease (EaseType.EaseInSine)));

		playAction.AppendCallback (RestartCallBack);

		playAction.Play ();
	}

	void CompleteCallBack ()
	{
		normal.gameObject.SetActive (false);
		click.gameObject.SetActive (true);
		IconRes.gameObject.SetActive (true);
	}

	void RestartCallBack ()
	{
		normal.gameObject.SetActive (true);
		click.gameObject.SetActive (false);
		IconRes.gameObject.SetActive (false);
	}

	public void SetIcon (string IconName)
	{
		IconRes.spriteName = IconName;
	}

	void OnDestroy ()
	{
		if (playAction != null) {
			HOTween.Kill (playAction);
		}
	}
}
