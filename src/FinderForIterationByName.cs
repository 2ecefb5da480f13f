/*
 * Match rule that accepts a node whose GameObject name equals the stored name exactly,
 * case-sensitive.
 */
using UnityEngine;

public class FinderForIterationByName : IGameObjectFinderForIteration
{
    protected readonly string NAME;

    public FinderForIterationByName(string name)
    {
        NAME = name;
    }

    public bool isVaild(Transform node)
    {
        return node.gameObject.name.Equals(NAME);
    }
}
