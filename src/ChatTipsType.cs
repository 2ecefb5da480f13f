using UnityEngine;

/// <summary>
/// 用来区分聊天tips内容
/// </summary>
public enum ChatTipsType
{
    /// <summary>
    /// 商船
    /// 资源不足
    /// </summary>
    Business = 8,

    /// <summary>
    /// 世界聊天
    /// </summary>
    WorldChat = 9,
}
