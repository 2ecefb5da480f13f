/*
 * Plays the Animation found under each child of this transform, row by row, after a shared delay.
 * StartAnim first puts each child's animPoint-named transform back to startPos and startScale,
 * then starts the coroutine. The coroutine waits commonDelay plus the caller's offset. After every
 * full row of rowLimit children it pauses, and each pause is shorter than the last by the factor
 * itemDelayReduc.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIListAnim : MonoBehaviour
{
    public float commonDelay;

    /// <summary>
    /// 每行列表项动画间延迟多久
    /// </summary>
    public float itemDelay;

    /// <summary>
    /// 每gameobject播放几次动画
    /// </summary>
    public int performCount;

    /// <summary>
    /// 一行几个
    /// </summary>
    public int rowLimit = 1;

    /// <summary>
    /// 每行列表项动画间延迟逐行缩减delay多少
    /// </summary>
    public float itemDelayReduc = 1f;

    public Vector3 startPos = Vector3.zero;
    public Vector3 startScale = Vector3.one;

    public Transform animPoint;
    public void StartAnim(float addOffset = 0)
    {
        ResetStatus();
        StartCoroutine(_PlayAnim(addOffset));
    }

    //重置状态
    void ResetStatus()
    {
        int count = transform.childCount;
        // A performCount of zero or less means all children; otherwise it caps how many children
        // are handled.
        if (performCount > 0 && performCount < count)
        {
            count = performCount;
        }
        for (int i = 0; i < count; i++)
        {
            Transform child = transform.GetChild(i);
            // Returns at the first inactive child, so that child and every later one keep their
            // current pose.
            if (!child.gameObject.activeInHierarchy)
                return;
            Animation childAnim = child.GetComponentInChildren<Animation>();
            if (childAnim != null)
                childAnim.Stop();
            // Looks up a direct child named like animPoint; each handled child is expected to have
            // one.
            Transform anim = child.Find(animPoint.name);
            anim.localPosition = startPos;
            anim.localScale = startScale;
        }
    }

    IEnumerator _PlayAnim(float addOffset)
    {
        yield return new WaitForSeconds(commonDelay + addOffset);
        // Children are gathered after the delay, so children added during the wait are included.
        List<Transform> childList = new List<Transform>();
        int count = transform.childCount;
        if (performCount > 0 && performCount < count)
        {
            count = performCount;
        }
        for (int i = 0; i < count; i++)
        {
            childList.Add(transform.GetChild(i));
        }
        float delay = itemDelay;
        for (int i = 0; i < childList.Count; i++)
        {
            Transform child = childList[i];
            if (child == null) break;
            if (child.GetComponentInChildren<Animation>() != null)
            {
                child.GetComponentInChildren<Animation>().Play();
            }
            // With rowLimit 2, itemDelay 0.2 and itemDelayReduc 0.5, the coroutine waits 0.2 s
            // after the second item and 0.1 s after the fourth. A rowLimit of zero would divide by
            // zero.
            if ((i + 1) % rowLimit == 0)
            {
                if (delay > 0)
                {
                    yield return new WaitForSeconds(delay);
                }
                // Once delay reaches zero it stays zero, and no further waits happen.
                delay *= itemDelayReduc;
            }
        }
    }
}
