/*
 * Turns a scroll view position into a single scroll distance that HOTween can animate as a
 * property. The getter reads the panel's clip offset along the scroll axis. The setter resets the
 * view, moves the scroll view's transform by the value, and shifts the clip offset the opposite
 * way. GetScrollViewSize returns the clip region's width or height and caches it.
 */
using UnityEngine;
using Holoville.HOTween;

public class UIScrollViewMoveHelper : MonoBehaviour
{
    public UIScrollView scrollView;
    public UIPanel panel;
    public float scrollViewSize;

    /// <summary>
    /// Fetches the components from this object when they are not assigned. Every accessor calls it
    /// first.
    /// </summary>
    public void Init()
    {
        if (scrollView == null)
            scrollView = gameObject.GetComponent<UIScrollView>();
       
        if(panel == null )
            panel = gameObject.GetComponent<UIPanel>();
    }

    public float MoveTo
    {
        get
        {
            Init();
            Debug.Log("clip offset is " + panel.clipOffset);
            Debug.Log(panel.clipOffset.x + "clip offset is " + panel.clipOffset.y);
            if (scrollView.movement == UIScrollView.Movement.Horizontal)
            {
                // Scrolling forward moves the content left, so clipOffset.x is already positive.
                return panel.clipOffset.x;
            }
            // Vertical scrolling moves the content up, so the negated y offset grows as the view
            // moves forward.
            return -panel.clipOffset.y;
        }
        set
        {
            Init();
            //To Reset Scoll View Pos
            scrollView.ResetPosition();
            Vector3 newPos;
            newPos = new Vector3();
            // For any movement other than Horizontal or Vertical, the position stays at zero.
            if (scrollView.movement == UIScrollView.Movement.Horizontal)
                newPos.x = -value;
            else if (scrollView.movement == UIScrollView.Movement.Vertical)
                newPos.y = value;
            
            newPos.z = 0;
            scrollView.transform.localPosition = newPos;
            //To Move Target Box To New Pos;
            Vector2 clip = panel.clipOffset;
            // The clip offset mirrors the panel position, so the visible window stays fixed on
            // screen. For example, a horizontal value of 200 gives x = -200 and clip x = 200,
            // which the getter reads back as 200.
            clip.x = -newPos.x;
            clip.y = -newPos.y;
            panel.clipOffset = clip;
            scrollView.UpdateScrollbars(false);
        }
    }

    public float GetScrollViewSize()
    {
        var region = panel.finalClipRegion;
        if (scrollView.movement == UIScrollView.Movement.Horizontal)
        {
            // region.z and region.w hold the clip width and height.
            scrollViewSize = region.z;
            return region.z;
        }
        scrollViewSize = region.w;
        return region.w;
    }
}
