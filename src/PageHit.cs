/*
 * One page indicator that stores its page number and swaps its UISprite image through SprName,
 * resizing the sprite to the image's pixel size.
 */
using UnityEngine;

public class PageHit : MonoBehaviour
{
    private UISprite pageSpr;
    /// <summary>
    /// Looks up the UISprite on first use and caches it.
    /// </summary>
    private UISprite PageSpr
    {
        get
        {
            if (pageSpr == null)
            {
                pageSpr = this.GetComponent<UISprite>();
            }

            return pageSpr;
        }
    }

    public int Page { get; private set; }

    public string SprName
    {
        set
        {
            PageSpr.spriteName = value;
            PageSpr.MakePixelPerfect();
        }
    }

    public SystemDelegate.IntDelegate onPageClick;

    public void Set(int page)
    {
        Page = page;
    }
}
