/// <summary>
/// 任务类型
/// </summary>
public enum TaskType
{
    /// <summary>
    /// Starts at 1, same values as the task type fields.
    /// </summary>
    Ach_Task = 1,       /// 成就任务 
    Daily_Task = 2,     /// 每日任务
}
