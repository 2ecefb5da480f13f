/*
 * Entry point for searching a transform hierarchy. It checks its three arguments, then hands the
 * root and the result list to the given finder strategy, which appends the matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class Finder
{
    /// <summary>
    /// 查找入口
    /// </summary>
    /// <param name="root"></param>
    /// <param name="findResult"></param>
    /// <param name="finder"></param>
    public static void Find(Transform root, List<Transform> findResult, IGameObjectFinder finder)
    {
        // Each null argument throws a plain System.Exception with its own message.
        if (root == null)
        {
            throw new System.Exception("root can not be null, it defines the starting point of the find path");
        }
        if (findResult == null)
        {
            throw new System.Exception("findResult can not be null, it used to collect the find result");
        }
        if (finder == null)
        {
            throw new System.Exception("finder can not be null, it defines how to find transform");
        }

        finder.Find(root, findResult);
    }
}
