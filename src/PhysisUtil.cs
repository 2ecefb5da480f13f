using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ray casts that pick mesh colliders (the ground, the islands) out of everything the ray hits.
/// </summary>
public static class PhysisUtil
{
    /// <summary>
    /// The nearest mesh collider hit; an empty hit (no collider) when none.
    /// </summary>
    public static RaycastHit RayCastGetFirstMeshCollider(Ray ray)
    {
        IList<RaycastHit> hits = GetFirstTListByAndReturnRay<MeshCollider>(ray);
        return hits.Count > 0 ? hits[0] : new RaycastHit();
    }

    /// <summary>
    /// The nearest mesh collider hit on an object named name; an empty hit when none.
    /// </summary>
    public static RaycastHit RayCastGetMeshColliderByName(Ray ray, string name)
    {
        foreach (RaycastHit hit in GetFirstTListByAndReturnRay<MeshCollider>(ray))
        {
            if (hit.collider.name == name)
            {
                return hit;
            }
        }
        return new RaycastHit();
    }

    public static RayCastHitResult Raycast(Ray ray)
    {
        RaycastHit hit;
        bool result = Physics.Raycast(ray, out hit);
        return new RayCastHitResult(result, hit);
    }

    /// <summary>
    /// The hits on colliders of type T, nearest first.
    /// </summary>
    public static IList<RaycastHit> GetFirstTListByAndReturnRay<T>(Ray ray) where T : Collider
    {
        List<RaycastHit> list = new List<RaycastHit>();
        foreach (RaycastHit hit in Physics.RaycastAll(ray))
        {
            if (hit.collider is T)
            {
                list.Add(hit);
            }
        }
        return list;
    }

    /// <summary>
    /// Where the ray through the middle of the camera's view meets mesh colliders, nearest first.
    /// </summary>
    public static List<Vector3> GetPositionByRayFromViewport(Camera camera)
    {
        List<Vector3> list = new List<Vector3>();
        foreach (RaycastHit hit in GetFirstTListByAndReturnRay<MeshCollider>(camera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f))))
        {
            list.Add(hit.point);
        }
        return list;
    }
}
