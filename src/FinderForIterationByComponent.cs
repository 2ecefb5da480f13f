/*
 * Match rule that accepts a node whose own GameObject has a component of type T.
 */
using UnityEngine;

public class FinderForIterationByComponent<T>: IGameObjectFinderForIteration where T : Component
{
    public bool isVaild(Transform node)
    {
        return node.GetComponent<T>() != null;   
    }
}
