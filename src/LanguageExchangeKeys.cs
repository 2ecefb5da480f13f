/// <summary>
/// 交易所多语言的key
/// </summary>
public enum LanguageExchangeKeys
{
    /// <summary>
    /// 我出售的
    /// </summary>
    exchange_sell = 0,

    /// <summary>
    /// 购买
    /// </summary>
    exchange_buy = 1,

    /// <summary>
    /// 未交易
    /// </summary>
    exchange_free = 2,

    /// <summary>
    /// 上架
    /// </summary>
    exchange_putaway = 3,

    /// <summary>
    /// 解锁
    /// </summary>
    exchange_unlock = 4,

    /// <summary>
    /// 取消
    /// </summary>
    exchange_canel_sold = 5,


    /// <summary>
    /// 为空
    /// </summary>
    exchange_empty = 6,

    /// <summary>
    /// 取消提示
    /// </summary>
    exchange_cancel_tip = 7,

    /// <summary>
    /// 标题
    /// </summary>
    exchange_title_sell = 8,

    /// <summary>
    /// 已卖出物品
    /// </summary>
    exchange_sold_out = 9,
    
    /// <summary>
    /// 买家购买 tip
    /// </summary>
    exchange_buy_tip = 10,
    
    /// <summary>
    /// 物品已卖出
    /// </summary>
    exchange_buy_sold_out = 11,

    /// <summary>
    /// 背包已满
    /// </summary>
    exchange_warehouse_full = 12,

    /// <summary>
    /// 刷新提示
    /// </summary>
    exchange_refresh_confirm = 13
}
