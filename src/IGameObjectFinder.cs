using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// GameObject finder.
/// </summary>
public interface IGameObjectFinder
{
    /// <summary>
    /// Results go into the caller's list rather than a return value.
    /// </summary>
    void Find(Transform root, List<Transform> finResult);
}

/// <summary>
/// Game object finder for iteration.
/// </summary>
public interface IGameObjectFinderForIteration
{
    bool isVaild(Transform node);
}
