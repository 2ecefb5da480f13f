using UnityEngine;

/// <summary>
/// 跑商的语言kesy
/// trade_ship.xml
/// Tips：英语的配置中，希望标题和按钮文字首字母大写，其余字母小写
/// </summary>
public enum LanguageTradeKey
{
    /// <summary>
    /// 标题：我的商船
    /// </summary>
    trade_ship_title = 0,
    
    /// <summary>
    /// 内容前缀：金币
    /// </summary>
    trade_details_coin_label = 1,
    
    /// <summary>
    /// 内容前缀：星力
    /// </summary>
    trade_details_exp_label = 2,
    
    /// <summary>
    /// 内容前缀：刷新
    /// </summary>
    trade_details_refresh_time_label = 3,
    
    /// <summary>
    /// 内容前缀：可运输品
    /// </summary>
    trade_details_transport_num_label = 4,
    
    /// <summary>
    /// 按钮：刷新订单
    /// </summary>
    trade_details_refresh_order = 5,
    
    /// <summary>
    /// 按钮：即时送达
    /// </summary>
    trade_details_refresh_order_immediate = 6,
    
    /// <summary>
    /// 按钮：刷新
    /// </summary>
    trade_refresh_btn_label = 7,
    
    /// <summary>
    /// 按钮：改变订单
    /// </summary>
    trade_details_changebtn_label = 8,
    
    /// <summary>
    /// 按钮：交易
    /// </summary>
    trade_details_trade_label = 9,

    /// <summary>
    /// 确认将物资送去他们要去的地方？
    /// </summary>
    trade_deliver = 10,

    /// <summary>
    /// 花费
    /// 文字色：需求物品足够时为绿色，
    ///         需求物品不足时为红色
    /// </summary>
    trade_refresh_order = 11,
}
