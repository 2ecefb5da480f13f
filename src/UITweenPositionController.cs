/*
 * Collects TweenPosition components through chained Add calls and drives them all together.
 * TweenList creates an empty controller, and ResetToBeginning, PlayForward and PlayReverse apply
 * to every tween collected.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(TweenPosition))]
public class UITweenPositionController
{
    public List<TweenPosition> tweenList;

	public static UITweenPositionController TweenList()
    {
        return new UITweenPositionController { tweenList = new List<TweenPosition>() };
    }

    public UITweenPositionController Add(TweenPosition tween)
    {
        tweenList.Add(tween);
        return this;
    }

    /// <summary>
    /// Objects without a TweenPosition are skipped without an error.
    /// </summary>
    public UITweenPositionController Add(GameObject obj)
    {
        TweenPosition tp = obj.GetComponent<TweenPosition>();
        if (tp != null)
        {
            tweenList.Add(tp);
        }
        return this;
    }

    public void ResetToBeginning()
    {
        foreach (var tweenPos in tweenList)
        {
            tweenPos.ResetToBeginning();
        }
    }

    public void PlayForward()
    {
        foreach (var tweenPos in tweenList)
        {
            // PlayForward activates the tween's object first, while PlayReverse only enables the
            // component.
            tweenPos.gameObject.SetActive(true);
            tweenPos.PlayForward();
        }
    }

    public void PlayReverse()
    {
        foreach (var tweenPos in tweenList)
        {
            tweenPos.enabled = true;
            tweenPos.PlayReverse();
        }
    }

}
