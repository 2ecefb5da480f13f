/*
 * Slides groups of transforms in from an offset when a UI opens and reports when all of them have
 * landed. PlayAnim counts every transform across all groups and starts one tween per transform.
 * Each tween's completion plays the OpenItem animations under that transform and decrements the
 * shared counter. The stored finish callback fires when the counter reaches zero.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class OpenMoveAnim : UIAniAction
{
	public List<OpenMoveData> items = new List<OpenMoveData>();
	
	private int pendingMoves;
	private SystemDelegate.VoidDelegate finishCallback;
	
	public override void PlayAnim(SystemDelegate.VoidDelegate onFinish = null)
	{
		// The base call only creates the mask. onFinish is called here once every slide has completed.
		base.PlayAnim();
		
		finishCallback = onFinish;
		// Total across groups, e.g. two groups of 3 and 2 transforms give 5, so the callback runs
		// after the fifth tween completes.
		pendingMoves = 0;
		foreach (OpenMoveData item in items)
		{
		    pendingMoves += item.moveItems.Count;
		}
		
		// With no transforms no tween would ever complete, so the callback is fired here directly.
		if (pendingMoves == 0)
		{
		    OnMoveComplete();
		    return;
		}
		
		foreach (OpenMoveData item in items)
		{
		    PlayOpenMoveItem(item);
		}
	}
	
	private void OnMoveComplete()
	{
		if (pendingMoves > 0)
		{
			pendingMoves--;
		}
		if (pendingMoves == 0 && finishCallback != null)
		{
			// The callback is cleared before it is invoked so a later completion cannot call it a
			// second time.
			SystemDelegate.VoidDelegate callback = finishCallback;
			finishCallback = null;
			callback();
		}
	}
	
	private void PlayOpenMoveItem(OpenMoveData item)
	{
		foreach (Transform moveItem in item.moveItems)
		{
			PlayItem(item, moveItem);
		}
	}
	
	private void PlayItem(OpenMoveData item, Transform moveItem)
	{
		// The item is pushed out by moveFrom first, so the target read on the next line is its old
		// position, e.g. at (10,0,0) with moveFrom (0,200,0) it jumps to (10,200,0) and slides
		// back to (10,0,0).
		moveItem.localPosition += item.moveFrom;
		HOTween.To(moveItem, item.duration, new TweenParms().Prop("localPosition", moveItem.localPosition - item.moveFrom).Ease(item.easeType).Delay(item.delayTime).OnComplete(() => {
			foreach (OpenItem _item in moveItem.GetComponentsInChildren<OpenItem>())
			{
				_item.PlayAnim();
			}
			OnMoveComplete();
		}));
	}
	
	[ContextMenu("Default")]
	public void Default()
	{
		items = new List<OpenMoveData>();
		
		OpenMoveData item1 = new OpenMoveData();
		item1.moveFrom = new Vector3(0, 200, 0);
		item1.duration = 0.3f;
		item1.delayTime = 0f;
		item1.easeType = EaseType.EaseOutBack;
		
		item1.desc = "Top";
		items.Add(item1);
		
		OpenMoveData item2 = new OpenMoveData();
		item2.moveFrom = new Vector3(0, -200, 0);
		item2.duration = 0.3f;
		item2.delayTime = 0f;
		item2.easeType = EaseType.EaseOutBack;
		
		item2.desc = "Bottom";
		items.Add(item2);
	}
}

[System.Serializable]
public class OpenMoveData
{
	public Vector3 moveFrom;
	public List<Transform> moveItems = new List<Transform>();
	
	public float duration = 0.3f;
	public float delayTime;
	public EaseType easeType;
	
	public string desc;
}
