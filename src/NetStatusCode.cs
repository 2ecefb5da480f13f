/// <summary>
/// 网络状态码
/// </summary>
public static class NetStatusCode
{
    // 提示 错误
    // 大于0 为提示类型码 用于非正常业务请求
    // 小于0 为错误类型码

    public const int NET_ERROR = -2000;				// 本地自设的网络错误
    /// <summary>
    /// Server reply codes: 0 is success, positive values are prompts for rejected requests,
    /// negative values are errors.
    /// </summary>
    public const int SUCCESS = 0;					// 业务请求成功
    public const int UNKNOW_ERROR = -1;				// 未知的错误        
    public const int PARAM_ERROR = -2;				// 请求参数错误
    public const int LOGIN_IN_OTHER_PLACE = -3;		//你的账号已在其他地方登录
    public const int FORCE_RELOGIN = -4;			//强制连接
    public const int SERVER_MAINTAIN = -5;			// 服务器维护
    public const int jSON_PARSE_ERR = -6;			// JSON 解析错误

    public const int COMMAND_SIGN_ERROR = -8;		// 指令签名错误：-8
    public const int ACCOUNT_IS_BAN = -9;			// 该账号已被禁用：-9
    public const int CONFIG_ERROR = -10;			// 读取配置文件错误：-10
    public const int DATABASE_ERROR = -11;			// 数据库通信错误：-11
    public const int UNCOMPRESS_ERROR = -12;		// 解压缩错误：-12
    public const int COMPRESS_ERROR = -13;			// 压缩错误：-13

    /// <summary>
    /// The server answers this when several devices send at once, so the client should wait and
    /// retry rather than treat it as fatal.
    /// </summary>
    public const int ACCOUNT_LOCK = -19;			// 账号被锁，可能是多台终端一起请求，请客户端等一等

    // 消耗不足类
    public const int NOT_ENOUGH_MONEY = 1000;			//钻石不足
    public const int NOT_ENOUGH_COIN = 1001;			//金币不足
    public const int NOT_ENOUGH_EXP = 1002;				// 经验不足
    /// <summary>
    /// Although named as new, the meaning is that the client data is out of date.
    /// </summary>
    public const int DATA_IS_NEW = 1003;				// 数据过期
    public const int NOT_ENOUGH_BAG_NUM = 1004;			// 背包容量不足
    public const int RESOURCE_OPEN_LEVEL_NO_ENOUGH = 1005;	// 等级未满足不可使用

    // 帐号状态 1040
    public const int PLAYER_BASIC_DATA_ISNT_SYNC = 1047;//玩家数据没同步成功
    public const int ONLINEGIFT_ID_ERR = 1048;	// 尚未达到领取条件不可领取
    public const int LOGIN_ID_HAD_EXISTED = 1050;	// 已存在同平台账号
    public const int LOGIN_ID_HAD_BIND = 1051;	// 不可绑定


    // 角色状态 1100
    public const int PLAYER_NAME_HAD_EXIST = 1101;// 用户名重复
    public const int CREATE_PLAYER_EXISTS = 1104;// 已经有角色
    // 建造及其建筑
    public const int Building_Node_Is_Occupied = 1201; ///节点被占用
    public const int Building_Num_Limit = 1202; ///每种建筑到达了最大值
    public const int Build_Id_Invalid = 1203; ///建筑ID无效
    public const int Warehouse_Max_Level = 1204; ///仓库升级已满级	
    public const int Create_Build_Error = 1205; ///构建建筑出错



    public const int QUEUE_NOT_ENOUGH = 1211;				// 没有足够的生产队列
    public const int USER_BAG_IS_FULL = 1213;				// 用户背包已满
    public const int PRODUCR_TIME_LIMIT = 1220;				// 建筑生产时间限制

    // 交易所类
    public const int EXCHANGE_COLUMN_UNLOCK = 1401;
    public const int EXCHANGE_COLUMN_UN_UNLOCK = 1402;
    public const int EXCHANGE_COLUMN_EMPTY = 1403;
    public const int EXCHANGE_COLUMN_NOT_EMPTY = 1404;
    public const int EXCHANGE_COLUMN_SELL = 1405;
    public const int EXCHANGE_COLUMN_NOT_SELL = 1406;
    public const int EXCHANGE_RESOURCE_NUM = 1407;
    public const int EXCHANGE_RESOURCE_PRICE = 1408;
    public const int EXCHANGE_ORDER_SELL = 1409;


    public const int BALL_ERROR = 1516;

    // 聊天类
    public const int CHAT_SEND_COOL = 1701; /// 聊天发送冷却未结束
    public const int CHAT_ORDER_FIND_ERROR = 1702; /// 查询聊天订单出错
    public const int CHAT_ORDER_MAX = 1703; /// 订单最大数量
    public const int CHAT_ORDER_NOT_EXIST = 1704; /// 订单不存在
    public const int CHAT_SEND_COOL_COMPLETED = 1705; /// 聊天发送冷却已完成

    //成就和每日任务
    public const int TASK_NOT_COMPLETED = 1801; ///任务没完成
    public const int DAILY_TASK_NOT_COMPLETED = 1802; ///每日任务没完成
    public const int DAILY_TASK_IS_GOT = 1803; ///每日任务已领取
    public const int DAILY_NOT_ENOUGH = 1804; ///每日活跃不足
    public const int DAILY_BOX_IS_GOT = 1805; ///每日活跃奖励已领取
    public const int ACH_NOT_ENOUGH = 1806; ///成就终点不足
    public const int ACH_BOX_IS_GOT = 1807; ///成就终点已领取




    // 任务相关 2100
    public const int TASK_ALREADY_COMPLETE = 2101; // 任务已完成
    public const int TASK_INDEX_ERROR = 2102;	// 任务索引无效

    // 风险领取
    public const int BOX_ALREADY_COMPLETE = 2103; // 风险领取已完成
    public const int BOX_NOT_FIND = 2104;		// 请求id错误
    public const int RESTART_TIMES_NOT_ENOUGH = 2105; // 风险领取挑战次数不足
    public const int BOX_NOT_HELP = 2107;		// 任务没问题就请求帮助接口

    public const int EXPLORE_PIRATE_NOT_EXIST = 2210;  //海盗数据不存在
    public const int EXPLORE_PIRATE_IS_CRUSADING = 2211; //海盗正在讨伐
    public const int EXPLORE_PIRATE_NOT_FINISH = 2212;	//海盗没有讨伐完成

    // 动物 2500
    public const int ERR_CAN_NOT_FIND_ANIMAL = 2501;		//找不到动物

    // 探索 2200
    public const int EXPLORE_BOX_NOT_EXIST = 2209;  //箱子数据不存在

    // 船静态任务 2550
    public const int ERR_HAS_NOT_ROLE_BUILD = 2553;	//没有该建筑

    /// <summary>
    /// 2551 and 2552 belong to the 2550 block even though they follow 2553.
    /// </summary>
    public const int ERR_CAN_NOT_FIND_TASK_ID = 2551; // 交割任务无效
    public const int ERR_TASK_REFREH_TIME_NOT_REACH = 2552; // 任务未到刷新时间

    // 每日任务和成就
    public const int ERR_TASK_HAS_COMPLETE = 2651; // 任务已完成
    public const int ERR_TASK_NOT_EXIST = 2652; // 任务不存在
    public const int ERR_TASK_NOT_REACH = 2653; // 任务未达成
    public const int ERR_TRIGGER_NOT_REACH = 2654; // 触发条件未达成

    public const int ERR_TREE_ALREADY_HELP = 2701; // 已帮助
    public const int ERR_TREE_ALREADY_UPRROT = 2702; // 已铲除


    //邮箱账号注册
    public const int sign_up_fail_1 = 1060;//sdk 邮箱账号 format_err 注册的账号格式错误
    public const int sign_up_fail_2 = 1061;//sdk 邮箱账号 space_in_name 账户名存在空格
    public const int sign_up_fail_3 = 1062;//sdk 邮箱账号 wrong_password 密码错误
    public const int sign_up_fail_4 = 1063;//sdk 邮箱账号 add_passport_failed 添加账号失败
    public const int sign_up_fail_5 = 1064;//sdk 邮箱账号 add_third_account_failed 添加第三方账号失败
    public const int sign_up_fail_6 = 1065;//sdk 邮箱账号 passport_name_repeat	邮箱账号已存在
    public const int sign_up_fail_7 = 1066;//sdk 邮箱账号	less_than_6 密码长度小于6

    //角色
    public const int PLAYER_NAME_EXIST = 1020; // 用户名已存在
    public const int PLAYER_NAME_EXIST_RISK = 1021; // 用户名存在风险
    public const int PLAYER_NAME_TOO_LONG = 1022;//用户名过长
}
