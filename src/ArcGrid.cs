/*
 * Lays out this object's children on an elliptical arc, five per page, and shows one page at a
 * time. Awake caches the transform, which Reposition and Show both use. Reposition sets TotalPage,
 * places each child by an angle and radius scale picked from its slot within its page, and calls
 * onInit for it. Show then activates only the given page's children.
 */
using UnityEngine;
using System;

/// <summary>
/// 弧形布局
/// </summary>
public class ArcGrid : MonoBehaviour
{
    public System.Action<GameObject, int> onInit;

    private Transform mTrans;
    private const int ActiveCount = 5;

    /// <summary>
    /// 起始角度
    /// </summary>
    public int startAngle = 120;
    /// <summary>
    /// 结束角度
    /// </summary>
    public int endAngle = 160;
    /// <summary>
    /// 总页数
    /// </summary>
    public int TotalPage { get; private set; }

    void Awake()
    {
        mTrans = transform;
    }

    public void Reposition(int width, int height)
    {
        // Width and height lose the absolute local offset of this transform before serving as
        // ellipse radii.
        width -= Mathf.Abs((int)mTrans.localPosition.x);
        height -= Mathf.Abs((int)mTrans.localPosition.y);
        int childCount = mTrans.childCount;
        TotalPage = GetPage(childCount);
        if (childCount == 0)
        {
            return;
        }
        var scale = 0f;
        Transform item;

        for (int i = 0; i < childCount; i++)
        {
            scale = GetScale(i, childCount);
            item = mTrans.GetChild(i);
            item.localPosition = GetLocalPos(GetAngle(i, childCount), width * scale, height * scale);
            if (onInit != null)
            {
                onInit(item.gameObject, i);
            }
        }
    }

    public void Show(int page)
    {
        Transform t = null;
        for (int i = 0, max = mTrans.childCount; i < max; i++)
        {
            t = mTrans.GetChild(i);
            // Pages are 1-based: children 0–4 are page 1, 5–9 page 2, so Show(0) hides every
            // child.
            t.gameObject.SetActive(page == GetPage(i + 1));
        }
    }

    private Vector3 GetLocalPos(float angle, float a, float b)
    {
        // Degrees become radians; a and b are the horizontal and vertical semi-axes, so 180 gives
        // (-a, 0).
        float x = a * Mathf.Cos(angle * Mathf.PI / 180);
        float y = b * Mathf.Sin(angle * Mathf.PI / 180);

        return new Vector3(x, y, 0f);
    }

    private int GetPage(int count)
    {
        int page = count / ActiveCount;
        // Rounds up: 7 children give 2 pages, 10 give 2.
        return (count % ActiveCount == 0) ? page : page + 1;
    }

    private float GetScale(int index, int count)
    {
        index = index % ActiveCount;
        float scale = 0f;
        // Count is the total child count, so only one or two children overall get these scales;
        // otherwise slots 0–1 use 0.3 and slots 2–4 use 0.68.
        if (count <= 1)
        {
            scale = 0.4f;
        }
        else if (count <= 2)
        {
            scale = 0.6f;
        }
        else if (index < 2)
        {
            scale = 0.3f;
        }
        else
        {
            scale = 0.68f;
        }
        return scale;
    }

    /// <summary>
    /// 获取每一项的角度
    /// </summary>
    private float GetAngle(int index, int count)
    {
        index = index % ActiveCount;
        float angle = 0;
        // With defaults 120 and 160, slot 3 or a single child sits at 140.
        if (count == 1)
        {
            angle = (startAngle + endAngle) * 0.5f;
        }
        else if (index == 0 || index == 2)
        {
            angle = startAngle;
        }
        else if (index == 1 || index == 4)
        {
            angle = endAngle;
        }
        else
        {
            angle = (startAngle + endAngle) * 0.5f;
        }
        return angle;
    }
}
