using UnityEngine;

/// <summary>
/// Build operate type.
/// </summary>
public enum BuildOperateType
{
    /// <summary>
    /// Value 3 is skipped, so keep the explicit numbers when adding members.
    /// </summary>
    Create = 1, //使用购买新建建筑, 物件
    Move = 2, //更换建筑, 物件
    ConstructFinish = 4, //建造完成
    Euler = 5, //改变朝向
}
