/*
 * Depth-first search that visits every descendant of the root, but not the root itself, and adds
 * the nodes the match rule accepts to the result list in pre-order.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameObjectFinderByIteration : IGameObjectFinder
{
    private IGameObjectFinderForIteration mFinderForIterration;

    public GameObjectFinderByIteration(IGameObjectFinderForIteration finderForIterration)
    {
        mFinderForIterration = finderForIterration;
    }

    public void Find(Transform root, List<Transform> findResult)
    {
        // A child is tested before its own children are searched; recursion depth equals hierarchy
        // depth.
        for (int i=0, imax=root.childCount; i<imax; ++i)
        {
            Transform child = root.GetChild(i);
            if (mFinderForIterration.isVaild(child))
            {
                findResult.Add(child);
            }

            // recursion 
            Find(child, findResult);
        }
    }
}
