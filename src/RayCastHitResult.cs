using UnityEngine;

/// <summary>
/// Holds the bool a raycast returns together with the RaycastHit it filled in.
/// </summary>
public class RayCastHitResult
{
    /// <summary>
    /// 是否投射到一个碰撞体
    /// </summary>
    public bool Result;
    /// <summary>
    /// 碰撞体数据
    /// </summary>
    public RaycastHit Hit;

    public RayCastHitResult(bool result, RaycastHit hit)
    {
        Result = result;
        Hit = hit;
    }
}
