/*
 * Base for open and close animations; its PlayAnim only shows a timed mask when maskTime is
 * positive and never invokes onFinish.
 */
using UnityEngine;

public class UIAniAction : MonoBehaviour
{
	public float maskTime;
	
	public virtual void PlayAnim(SystemDelegate.VoidDelegate onFinish = null)
	{
		CheckMask();
	}
	
	protected void CheckMask()
	{
		if (maskTime > 0)
		{
			AutoDestroyMask.Create(GetComponent<UIPanel>(), maskTime, true);
		}
	}
}
