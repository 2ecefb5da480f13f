/// <summary>
/// 生产状态
/// </summary>
public enum ProductionState
{
    /// <summary>
    /// Declared order gives the values 0 to 5; inserting a member shifts all later ones.
    /// </summary>
    None,/// 没有生产
    Idle,/// 空闲但有生产队列
    Prepare,/// 前置阶段
    Busy, ///忙
    Full,///满仓了
    Finish  ///生产完成
}
