/// <summary>
/// 活动多语言的key
/// </summary>
public enum LanguageActiveKeys
{
    /// <summary>
    /// Keys run 0 to 20 with no gaps; active_title is the default zero.
    /// </summary>
    active_title = 0,

    active_login_seven = 1,

    active_login_total_day = 2,

    active_get = 3,

    active_buy = 4,

    active_day_still = 5,

    /// <summary>
    /// Fund keys occupy values 6 to 9.
    /// </summary>
    active_fund_buy_info = 6,

    active_fund_back_info = 7,

    active_fund_back = 8,

    active_fund_get_level = 9,

    /// <summary>
    /// Values 10 to 13 share the claw prefix and 14 to 20 the invest prefix.
    /// </summary>
    active_claw_title = 10,

    active_claw_hot = 11,

    active_claw_conch_num = 12,

    active_claw_conch_not_enough = 13,

    active_invest_super = 14,

    active_invest_info1 = 15,

    active_invest_info2 = 16,

    active_invest_validity = 17,

    active_invest_surplus = 18,

    active_invest_buy_gift = 19,

    active_invest_every_day = 20,
}
