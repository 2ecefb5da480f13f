using UnityEngine;

/// <summary>
/// Values run 1 to 6, so the 0 default names no icon kind. Keep the explicit numbers stable when
/// adding kinds.
/// </summary>
public enum MainTaskIconType
{
    /// <summary>
    /// 任务引导中，出现在界面的icon，是资源的时候
    /// </summary>
    Res = 1,
    
    /// <summary>
    /// 任务引导中，出现在界面的icon，是建筑的时候
    /// </summary>
    Build = 2,
    
    /// <summary>
    /// 任务引导中，出现在界面的icon，是船的时候
    /// </summary>
    Ship = 3,
    
    /// <summary>
    /// 任务引导中，出现在界面的icon，是角色的时候
    /// </summary>
    Role = 4,
    
    /// <summary>
    /// 任务引导中，出现在界面的icon，是动物的时候
    /// </summary>
    Animal = 5,

    /// <summary>
    /// 任务引导中，初始化后创建陆地或者海洋
    /// </summary>
    InitBuild = 6,
}
