/// <summary>
/// 订单中心多语言的key
/// </summary>
public enum LanguageConstrCentreKeys
{
    /// <summary>
    /// 订单中心
    /// </summary>
    constr_centre = 0,

    /// <summary>
    /// 订单地点
    /// </summary>
    constr_centre_order_trading = 1,

    /// <summary>
    /// 冷却
    /// </summary>
    constr_centre_order_cd = 2,

    /// <summary>
    /// 运输中
    /// </summary>
    constr_centre_order_sending = 3,

    /// <summary>
    /// 下轮
    /// </summary>
    constr_centre_order_next = 4,

    /// <summary>
    /// 订单尾部
    /// </summary>
    constr_center_order_name_tail = 5,
}
