using UnityEngine;

/// <summary>
/// 建筑奖励.
/// </summary>
public enum MailRewardType
{
    /// <summary>
    /// The normal.
    /// </summary>
    Normal = 1,

    /// <summary>
    /// The building.
    /// </summary>
    Building = 2,
}
