using UnityEngine;

/// <summary>
/// 建筑错误.
/// </summary>
public enum LanguageBuildingErrorKey
{
    /// <summary>
    /// Place exist a land.
    /// </summary>
    build_place_free_land = 0,

    /// <summary>
    /// Place exist a water.
    /// </summary>
    build_place_free_water = 1,

    /// <summary>
    /// 超过建筑数限制. 码6.
    /// Building Num Limit.
    /// </summary>
    /// <returns>The num limit.</returns>
    building_num_limit = 1202,

    ///<summary>建筑不存在.
    ///</summary>
    building_not_exist = 1203,

    /// <summary> 建筑达到最大级.
    /// 
    /// </summary>
    max_level_error = 1204,

    /// <summary>当前等级未解锁.服务器的状态码 
    /// 
    /// </summary>
    building_level_is_lock = 1025,

    /// <summary>某些建筑不能移走.
    /// 
    /// </summary>
    building_can_not_remove = 1027,

    /// <summary>工作队列已满.
    /// 
    /// </summary>
    work_queue_is_max = 10028,

    /// <summary>中类建筑只能创建一个.
    /// 
    /// </summary>
    only_build = 1029,

    /// <summary>建筑id无效.
    /// 
    /// </summary>
    build_id_invalid = 1030,

    /// <summary>仓库已满级.
    /// 
    /// </summary>
    warehouse_max_level = 1031,

    /// <summary>创造建筑失败.
    /// 
    /// </summary>
    create_build_error = 1032,
}
