using UnityEngine;

/// <summary>
/// Values run 0 to 6 without gaps, with role_reward as the 0 default.
/// </summary>
public enum LanguageRoleKeys
{
    /// <summary>
    /// 奖励
    /// </summary>
    role_reward =0,

    /// <summary>
    /// 岗位开启
    /// </summary>
    role_work_open =1,

    /// <summary>
    /// 员工升级
    /// </summary>
    role_upgrade = 2,

    /// <summary>
    /// 升级奖励
    /// </summary>
    role_upgrade_reward = 3,

    /// <summary>
    /// 任务
    /// </summary>
    role_task = 4,

    /// <summary>
    /// 赠送别人任务
    /// </summary>
    role_up = 5,

    /// <summary>
    /// 可执行动作
    /// </summary>
    role_action = 6
}
