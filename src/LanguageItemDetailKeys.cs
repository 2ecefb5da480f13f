/// <summary>
/// 物品详情的国际化的key
/// </summary>
public enum LanguageItemDetailKeys
{
    /// <summary>
    /// 出售价格
    /// </summary>
    item_detail_cost = 0,

    /// <summary>
    /// 库存
    /// </summary>
    item_detail_store = 1
}
