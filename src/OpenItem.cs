/*
 * Base types for child open animations; OpenItem holds the duration, delay and ease settings that
 * subclasses read in PlayAnim.
 */
using UnityEngine;
using Holoville.HOTween;

public class OpenAnimItem : MonoBehaviour
{
	public virtual void PlayAnim()
	{
	}
}

public abstract class OpenItem : MonoBehaviour
{
	public float duration = 0.5f;
	public float delay = 0f;

	public EaseType easeType = EaseType.EaseOutBack;
	
	public abstract void PlayAnim();
}
