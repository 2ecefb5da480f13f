using UnityEngine;

/// <summary>
/// Numbering starts at 1, so a default value of 0 names no plan.
/// </summary>
public enum ActivePlanType
{
    LoginWeek = 1, // 七日登录
    Fund = 2, // 全民基金
    PrizeClaw = 3, // 扭蛋机
    Invest = 4, // 店长投资计划
    ParrtySAN = 5, // 好物派对
}
