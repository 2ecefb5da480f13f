/*
 * Works out where a scroll view's panel may move and springs it there. CalculateListBounds turns
 * the content bounds and clip region into limits for the panel's local position. The scroll
 * methods clamp their targets to those limits before starting SpringPanel. CanScrollDelta reports
 * how far the panel can still move each way, zeroed on axes the scroll view cannot move.
 */
using UnityEngine;

/// <summary>
/// 对某个UIPanel上的滑动scrollview的滚动辅助接口组件
/// 由于底层的拖动会造成信息不同步，等底层更新完毕逻辑才能取到
/// 主要使用应为延迟的回调。
/// 其中scroll跟panel需要手动在editor赋值
/// </summary>
public class UIScrollHelper : MonoBehaviour
{
	//scroll对应的panel
	public UIScrollView scroll;
	public UIPanel panel;

	public Vector4 bounds = Vector4.zero;

	void Awake() 
	{
		// If scroll is left unassigned, both scroll and panel are taken from this object,
		// replacing any panel set in the editor.
		if(scroll == null)
		{
			scroll = GetComponent<UIScrollView>();
			panel = GetComponent<UIPanel>();
		}
	}

	/// <summary>
	/// bounds holds max x, min x, min y, max y allowed for the panel's local position; empty or
	/// flat content leaves the old value.
	/// </summary>
	public void CalculateListBounds()
	{
		scroll.InvalidateBounds();
		Bounds b = scroll.bounds;
		
		if (b.min.x == b.max.x || b.min.y == b.max.y) return;
		// Content x from -100 to 500 with clip width 200 at clip.x 0 and panel x 0 gives minx 0
		// and maxx 400. bounds.x is then 0 and bounds.y is -400, so the panel may sit anywhere
		// from x -400 to 0.
		Vector4 clip = panel.finalClipRegion;

		float hw = clip.z * 0.5f;
		float hh = clip.w * 0.5f;

		float minx = b.min.x + hw;
		float maxx = b.max.x - hw;
		float miny = b.min.y + hh;
		float maxy = b.max.y - hh;

		if (panel.clipping == UIDrawCall.Clipping.SoftClip)
		{
			minx -= panel.clipSoftness.x;
			maxx += panel.clipSoftness.x;
			miny -= panel.clipSoftness.y;
			maxy += panel.clipSoftness.y;
		}

		// Content smaller than the clip region collapses the range to one position.
		if (maxx < minx) maxx = minx;
		if (maxy < miny) maxy = miny;

		Vector3 pos = panel.cachedTransform.localPosition;
		
		bounds = new Vector4(pos.x + clip.x - minx, pos.x + clip.x - maxx, pos.y + clip.y - maxy, pos.y + clip.y - miny);
	}

	//滑动到某绝对坐标
	public void ScrollTo(Vector3 pos, float speed = 10)
	{
		scroll.InvalidateBounds();
		if(scroll.shouldMoveHorizontally || scroll.shouldMoveVertically)
		{
			CheckScrollMovement(ref pos);
			SpringPanel.Begin(panel.cachedGameObject, pos, speed);
		}
	}

	//滑动相对距离
	public void ScrollBy(Vector3 dist, float speed = 10)
	{
		scroll.InvalidateBounds();
		Vector3 pos = panel.cachedTransform.localPosition;
		if(scroll.shouldMoveHorizontally || scroll.shouldMoveVertically)
		{
			pos += dist;
			CheckScrollMovement(ref pos);
			SpringPanel.Begin(panel.cachedGameObject, pos, speed);
		}
	}

	//根据下标滑动到指定位置
	public void ScrollPageTo(int idx, float speed = 10)
	{
		var region = panel.finalClipRegion;
		if (panel.clipping == UIDrawCall.Clipping.SoftClip)
		{
			region.z -= 2f * panel.clipSoftness.x;
			region.w -= 2f * panel.clipSoftness.y;
		}
		// Page size is the clip size less softness on both sides, applied to both axes. The target
		// is then clamped, and axes that cannot move are held.
		ScrollTo(new Vector2(region.z * idx, region.w * idx), speed);
	}

	//根据相对下标滑动到指定位置
	public void ScrollPageBy(int num, float speed = 10)
	{
		var region = panel.finalClipRegion;
		ScrollBy(new Vector2(region.z * num, region.w * num), speed);
	}

	//检查滑动到的位置是否超过有效范围
	private void CheckScrollMovement(ref Vector3 offset)
	{
		CalculateListBounds();
		// bounds.y is the lower x limit and bounds.x the upper one, following the order
		// CalculateListBounds stores them in.
		offset.x = Mathf.Clamp(offset.x, bounds.y, bounds.x);
		offset.y = Mathf.Clamp(offset.y, bounds.z, bounds.w);
		
		if(!scroll.canMoveHorizontally)
		{
			// An axis that cannot move keeps the panel's current coordinate, so only the other
			// axis animates.
			offset.x = panel.cachedTransform.localPosition.x;
		}
		
		if(!scroll.canMoveVertically)
		{
			offset.y = panel.cachedTransform.localPosition.y;
		}
	}
	
	//可滑动的距离
	public Vector4 CanScrollDelta()
	{
		CalculateListBounds();
		Vector2 cur = panel.cachedTransform.localPosition;
		// Components are the distance to the lower x limit, to the upper x limit, to the lower y
		// limit, and to the upper y limit.
		Vector4 ret = new Vector4(
			cur.x - bounds.y,
			bounds.x - cur.x,
			cur.y - bounds.z,
			bounds.w - cur.y
		);
		if(!scroll.canMoveHorizontally)
		{
			ret.x = ret.y = 0;
		}
		if(!scroll.canMoveVertically)
		{
			ret.z = ret.w = 0;
		}
		return ret;
	}
}
