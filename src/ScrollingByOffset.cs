/*
 * Scrolls a UITexture's UV rectangle along X, Y or both, driven by total game time. Start caches
 * the texture and Init sets speed and axis; until Init runs the axis is Null and Update does
 * nothing.
 */
using UnityEngine;
/// <summary>
/// 背景图片x,y偏移滚动
/// </summary>
public class ScrollingByOffset : MonoBehaviour
{
    /// <summary>
    /// 滚动类型
    /// </summary>
    public enum ScrollType
    {
        Null = 0,//无
        X = 1,//X轴滚动
        Y = 2,//Y轴滚动
        XY = 3//XY轴滚动
    }

    /// <summary>
    /// 图片滚动速度，X在左，Y在右
    /// </summary>
    public float mSpeed;

    private UITexture mScrollTexture;

    private ScrollType mType;


    void Start()
    {
        mScrollTexture = GetComponent<UITexture>();
    }

    public void Init(float speed, ScrollType type)
    {
        mSpeed = speed;
        mType = type;
    }

    // Update is called once per frame
    void Update()
    {
        if (mType == ScrollType.Null) return;
        // The offset is recomputed from Time.time, not accumulated: speed 10 at 25 seconds gives
        // 2.5, which wraps to 0.5.
        float scroll = mSpeed / 100f * Time.time;
        Rect oldRect = mScrollTexture.uvRect;
        if (mType == ScrollType.X)
        {
            mScrollTexture.uvRect = new Rect(Clamp01(scroll), oldRect.y, oldRect.width, oldRect.height);
        }
        else if (mType == ScrollType.Y)
        {
            mScrollTexture.uvRect = new Rect(oldRect.x, Clamp01(scroll), oldRect.width, oldRect.height);
        }
        else
        {
            mScrollTexture.uvRect = new Rect(Clamp01(scroll), Clamp01(scroll), oldRect.width, oldRect.height);
        }
    }

    /// <summary>
    /// Wraps by whole units into the range -1 to 1 instead of clamping: -2.5 becomes -0.5 and 1.0
    /// becomes 0.
    /// </summary>
    private float Clamp01(float value)
    {
        while (value >= 1)
        {
            value--;
        }
        while (value <= -1)
        {
            value++;
        }
        return value;
    }
}
