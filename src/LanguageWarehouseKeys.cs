using UnityEngine;
/// <summary>
/// 仓库的key
/// </summary>
public enum LanguageWarehouseKeys
{
    /// <summary>
    /// 仓库已满
    /// </summary>
    warehouse_full = 0,

    /// <summary>
    /// 仓库需要升级才能存放资源
    /// </summary>
    warehouse_not_take_up = 1,

    /// <summary>
    /// 该产品不可出售
    /// </summary>
    warehouse_not_sell = 2
}
