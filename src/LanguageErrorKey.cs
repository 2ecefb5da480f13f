using UnityEngine;
using System;

/// <summary>
/// 错误码多语言的key
/// </summary>
[Serializable]
public enum LanguageErrorKey
{
    /// <summary>
    /// 错误：1,未知服务器异常
    /// </summary>
    net_unknow_error = 1,

    /// <summary>
    /// 错误：2,参数错误
    /// </summary>
    net_param_error = 2,

    /// <summary>
    /// 错误：3,签名错误
    /// </summary>
    command_sign_error = 3,

    /// <summary>
    /// config的某些文件损坏
    /// </summary>
    dialog_config_data_error_notify = 4,

    /// <summary>
    /// 服务器未开启
    /// </summary>
    dialog_server_unusual = 5,

    /// <summary>
    /// network_not_reachable
    /// </summary>
    network_not_reachable = 6,

    /// <summary>
    /// 服务器正在维护
    /// </summary>
    dialog_server_maintain = 7,

    /// <summary>
    /// 钻石不足
    /// </summary>
    no_enough_money = 8,

    /// <summary>
    /// 当前vip等级不足
    /// </summary>
    no_enough_vip_level = 9,

    /// <summary>
    /// 金币不足
    /// </summary>
    no_enough_coin = 10,

    /// <summary>
    /// 经验不够
    /// </summary>
    no_enough_exp = 11,

    /// <summary>
    /// 体力不足
    /// </summary>
    no_enough_physical_power = 12,

    /// <summary>
    /// 该角色的基础数据未获取
    /// </summary>
    player_basic_data_isnt_sync = 13,

    /// <summary>
    /// 角色等级不足
    /// </summary>
    no_enough_player_level = 14,

    /// <summary>
    /// 角色在另一台设备登录
    /// </summary>
    login_in_other_place = 15,

    /// <summary>
    /// 上线主动下配置项
    /// </summary>
    force_relogin = 16,

    /// <summary>
    /// 不合法的状态
    /// </summary>
    error_state = 17,

    /// <summary>
    /// 仓库空间不足
    /// </summary>
    not_enough_bag_num = 18,

    /// <summary>
    /// 同步配置信息失败
    /// </summary>
    sync_config_error = 19,

    /// <summary>
    /// 角色名字已经存在
    /// </summary>
    player_name_had_exist = 20,

    /// <summary>
    /// 仓库满了
    /// </summary>
    full_bag = 21,

    /// <summary>
    /// 该建筑不见了
    /// </summary>
    build_invalid = 22,

    /// <summary>
    /// 队列不足
    /// </summary>
    not_enough_queue = 23,

    /// <summary>
    /// 账户被锁定了
    /// </summary>
    account_lock = 24,

    /// <summary>
    /// 当前时间不能生产
    /// </summary>
    produce_time_limit = 25,
}
