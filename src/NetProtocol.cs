/*
 * Declares short constants that name numeric codes, most between 20002 and 23104 and the rest from
 * -1 to 462. Each value is distinct, and because they are const, each can serve as a case label in
 * one switch and is inlined into calling code at compile time. Declarations follow topical groups,
 * not numeric order, so a code's nearest numbers can sit far away; check numeric neighbours across
 * the whole file before choosing a new value.
 */
using UnityEngine;

/// <summary>
/// Static with only const members, so it has no instance and no runtime state.
/// </summary>
public static class NetProtocol
{
    /// <summary>
    /// Zero is also default(short), so a short left unassigned compares equal to this code.
    /// </summary>
    public const short ON_SENDDELAY = 0;					//请求种错误，属于客户端自己显示的
    public const short ON_MAINTAIN = -1;						// 服务器维护

    /// <summary>
    /// 250 is declared with the small codes, and numerically it lies between ON_SYNC_BUNDLE_FILE
    /// (201) and ON_GET_SERVERS (300).
    /// </summary>
    public const short ON_CHEAT = 250;						//修改时间，作弊判断

    // 获取协议
    public const short ON_CHECKOUT = 41;						//通过ID 获取角色
    public const short ON_REGISTER = 102;					//创建角色
    public const short ON_LOAD_DATA = 110;					//获取角色数据
    public const short ON_SYNC_BUNDLE = 200;					//获取资源配置文件
    public const short ON_SYNC_BUNDLE_FILE = 201;			// 获取bundle 资源
    public const short ON_GET_SERVERS = 300;					// 获取服务器列表
    public const short ON_GET_GOODS = 301;					// 获取商品列表
    public const short ON_GET_ORDER_NO = 302;				//获取订单号
    public const short ON_PAY_APPSTORE = 303;					//发起支付请求,苹果平台
    public const short ON_GET_VERSION = 304;					//获取协议版本号
    public const short ON_PAY_GOOGLE_PLAY = 305;				// 谷歌平台支付
    public const short ON_LOG = 306;							// 记录日志
    public const short ON_STAT_PLAYER = 307;					// 玩家游戏人数统计
    /// <summary>
    /// With 308, every value from 300 through 308 is taken.
    /// </summary>
    public const short ON_UPDATE_PUSH_TOKEN = 308;			// 客户端要求服务器更新离线推送的token

    // 第三方账号
    public const short ON_THIRD_LOGIN = 450;
    public const short ON_THIRD_ACCOUNT_BINDING = 451;
    public const short ON_THIRD_SAVE_THIRD_UIN_ID = 452;
    public const short ON_THIRD_CREATE_ROLE = 453;
    public const short ON_THIRD_LOAD_ROLES = 454;
    /// <summary>
    /// Lacks the ON_THIRD_ prefix yet continues the 450–455 run.
    /// </summary>
    public const short ON_GET_UID_BY_ACCOUNTTYPE = 455;

    // 平台邮箱登录账号
    public const short ON_GALROTRA_EMAIL_SIGN_UP = 460;
    public const short ON_GALROTRA_EMAIL_LOGIN = 461;
    public const short ON_GALROTRA_EMAIL_BINDING = 462;

    /// <summary>
    /// 20006 comes first here, though 20002, 20003 and 20005 below are smaller; within 20002–20013,
    /// the order of lines is not the order of values.
    /// </summary>
    public const short ON_SYNC_CONFIG = 20006;

    public const short ON_LOGIN = 20002;					// 角色登录
    public const short ON_PROFILE_CREATED = 20003;
    public const short ON_FINISH_BY_DIAMOND = 20005;
    public const short ON_HEARTBEAT = 20007;
    public const short ON_REQUEST_BAG = 20008;				// 用户背包
    public const short ON_UPDATE_USER_ICON = 20010;			// 玩家头像更新
    public const short ON_CHANGE_NAME = 20012;				//修改角色名字
    public const short ON_BIND_FACKBOOK = 20013;				// 绑定facebook账号

    /// <summary>
    /// GUIDE_END has no ON_ prefix; its 20011 lies between ON_UPDATE_USER_ICON (20010) and
    /// ON_CHANGE_NAME (20012).
    /// </summary>
    public const short GUIDE_END = 20011;					// 新手锅功能完成，获取奖励

    public const short ON_BUILDING_OPERATE = 21001;			// 建筑生产
    public const short ON_WAREHOUSE_UP = 21002;				// 仓库升级
    public const short ON_DIAMOND_BUY_RESOURCES = 21003;		// 钻石购买资源
    public const short ON_RES_PRODUCE = 21004;				// 生产资源
    public const short ON_UNLOCK_QUEUE = 21005;				// 解锁生产队列
    public const short ON_BUY_COMPLETE = 21006;				// 完成建造/升级/维修/雇佣
    public const short ON_BUILD_ROLLBACK = 21008;				// 维修/雇佣闯关

    public const short ON_TREE_REAP = 21015;					// 树的收获
    public const short ON_TREE_HELP = 21016;					// 树的帮助
    public const short ON_TREE_UPROOT = 21017;				// 铲除树
    public const short ON_TREE_RESURRECTION = 21018;			// 树的复活
    public const short ON_TREE_HELP_ME = 21019;				// 救救我

    public const short ON_BUY_PORT = 21062;					// 购买商船
    public const short ON_CREATE_ORDER = 21063;				// 创建订单
    public const short ON_SELECT_SHIP = 21064;				// 选择船
    public const short ON_START_TRADE = 21065;				// 开始交易
    public const short ON_CREATE_SHIP_COMPLETE = 21066;		// 船建造完成
    public const short ON_CLEAR_ORDER = 21067;				// 清除订单
    public const short ON_CREATE_SHIP_IMME = 21068;			// 立即完成船建造
    public const short ON_DIAMOND_CREATE_ORDER = 21070;		// 钻石完成创建订单

    public const short ON_EXCHANGE_UNLOCK = 21091;			// 交易所解锁
    public const short ON_EXCHANGE_GET_DATA = 21092;			// 交易所获取交易数据
    public const short ON_EXCHANGE_SELL = 21093;				// 交易所卖货
    public const short ON_EXCHANGE_CANEL_SELL = 21094;		// 交易所取消卖货
    public const short ON_EXCHANGE_TAKE_COIN = 21095;		// 交易所收取金额
    public const short ON_EXCHANGE_FAST_ORDER = 21096;		// 交易所快速下订单
    public const short ON_EXCHANGE_BUY_ORDER = 21097;		// 交易所购买订单
    public const short ON_EXCHANGE_GET_ORDER = 21098;		// 交易所获取订单
    /// <summary>
    /// 21198 breaks this block's 21091–21098 pattern; numerically it lies between ON_SEND_FLOWER
    /// (21197) and ON_GET_GIVE_LIST (21199).
    /// </summary>
    public const short ON_EXCHANGE_BUY_NPC_ORDER = 21198;		// 交易所从npc上购货

    public const short ON_AREA_UNLOCK = 21122;				// 岛屿解锁
    public const short ON_OBSTACLE_CLEAR = 21123;			// 阻挡物清除

    public const short ON_ACH_TASK_COMPLETED = 21301;		//完成成就任务
    public const short ON_DAILY_TASK_COMPLETED = 21302;		//完成每日任务
    public const short ON_DAILY_BOX_COMPLETED = 21303;		//完成每日活跃
    public const short ON_ACH_BOX_COMPLETED = 21304;		//完成统计奖励

    /// <summary>
    /// 22002–22004 are larger than the 213xx and 219xx codes declared after them.
    /// </summary>
    public const short ON_RECHARGE_REWARD_GET = 22002;		// 领取充值奖励
    public const short ON_MALL_BUY = 22003;					// 金石优惠商城兑换
    public const short ON_GET_ONLINE_GIFT = 22004;			// 领取在线奖励

    public const short ON_ADD_FRIEND = 21192;				//加好友
    public const short ON_DELETE_FRIEND = 21193;			//删除好友
    /// <summary>
    /// Listed in the friend group, but numerically 20009 lies between ON_REQUEST_BAG (20008) and
    /// ON_UPDATE_USER_ICON (20010).
    /// </summary>
    public const short ON_VISIT_FRIEND = 20009;				//拜访好友
    public const short ON_FETCH_RECOMMEND = 21196;			// 获取推荐好友列表
    public const short ON_SEND_FLOWER = 21197;				// 赠送玫瑰
    public const short ON_GET_GIVE_LIST = 21199;			// 获取赠送记录
    public const short ON_BALL_CLICK = 21200;				//点歪歪相关的操作

    public const short ON_CHAT_WORLD = 21242;				// 世界聊天
    public const short ON_CHAT_PRIVATE = 21243;				// 私聊
    public const short ON_PUBLISH_BUY_INFO = 21244;			// 获取可购买订单info
    public const short ON_BUY_WORLD_CHAT_CD = 21245;		// 购买聊天冷却
    public const short ON_COMPLETED_ORDER = 21246;			// 完成聊天订单
    public const short ON_CHANGE_SELF_ORDER = 21247;		// 更改自己的订单
    public const short ON_REQUEST_CHAT_ORDER = 21248;		// 根据物品id在世界广播里面查找订单
    public const short ON_GET_WORLD_CHAT_MSG = 21250;		// 获取世界聊天的数据(tradeisland the worldmap)

    public const short ON_GET_CHALLENGE_DATA = 21452;		// 进入条件：第一次开启风险对话框时请求此接口，通知服务器客户端开启风险对话框
    public const short ON_BOX_LOADING = 21453;				// 装货操作
    public const short ON_DELIVER_GOODS = 21454;				// 挑战送货操作
    public const short ON_RESATART = 21455;					// 挑战任务失败且用户选择重新挑战
    public const short ON_ASK_HELP = 21456;					// 群helpme
    /// <summary>
    /// Listed with the 2145x codes, but the shop codes 21458–21460 below lie between it and
    /// ON_ASK_HELP (21456).
    /// </summary>
    public const short ON_GET_REWARD = 21461;				// 领取额外任务奖励

    public const short ON_GET_SHOP_DATA = 21458;			// 请求商店数据
    public const short ON_BUY_GOODS = 21459;				// 购买商店里面的东西
    public const short ON_REFRESH_SHOP_DATA = 21460;		// 刷新商店数据

    public const short ON_GET_TASK = 21502;					// 接受任务
    public const short ON_SUBMIT_TASK = 21503;				// 提交任务
    public const short ON_UPGRADE = 21504;					// 进阶
    public const short ON_DIAMOND_COMPLETE = 21505;			// 钻石完成任务
    public const short ON_GET_TASK_INFO = 21506;			// 获取任务状

    public const short ON_UPDATE_SHIP_POS = 21601;			// 强制更新船的位置和目标索引

    /// <summary>
    /// 21616 and 21617 are declared ahead of the 21606–21615 codes that follow.
    /// </summary>
    public const short ON_SELECT_WORLD_SHIP = 21616;		//选择出航的船开始出航
    public const short ON_GET_FAKE_PLAYER = 21617;			//获取假玩家返回还没到的假玩家id数据

    public const short ON_REQUEST_EXPLORE = 21606;			// 请求船探索岛的数据
    public const short ON_START_EXPLORE_EVENT = 21607;		// 探索事件开启
    public const short ON_EXPLORE_OPEN_BOX = 21612;			// 开启从野外探索获得的箱子
    public const short ON_CRUSADE_PIRATE = 21613;			// 清除海盗
    public const short ON_CRUSADE_PIRATE_COMPLETED = 21614; // 海盗完成
    public const short ON_REQUEST_WORLD_EXPLORE_INFO = 21615; //请求下一次探索的的信息

    /// <summary>
    /// 21608–21611 interleave with the explore codes, lying between ON_START_EXPLORE_EVENT (21607)
    /// and ON_EXPLORE_OPEN_BOX (21612).
    /// </summary>
    public const short ON_TRADE_ISLAND_ORDER_COMPLETED = 21608; // 兑换海岛单个一个订单
    public const short ON_TRADE_ISLAND_ORDER_REFRESH = 21609;   // 刷新海岛订单数据
    public const short ON_TRADE_ISLAND_CLEAR_CD = 21610; //清除CD
    public const short ON_TRADE_ISLAND_BUY = 21611; // 购买

    public const short ON_REQUEST_RANK = 21911;				//请求排行榜

    public const short ON_GET_ANIMAL_REWARD = 21902;		//获取土地上的动物奖励

    public const short ON_REQUEST_MAIL = 21800;				// 获取邮件或阅读邮件reward

    public const short ON_CONSTR_CENTRE_COMPLETE_TASK = 21942;			// 完成任务
    public const short ON_CONSTR_CENTRE_REFRESH_TASK = 21943;			// 刷新任务
    public const short ON_CONSTR_CENTRE_DIAMOND_REFRESH_TASK = 21944;	// 钻石刷新任务
    public const short ON_CONSTR_CENTRE_DELETE_TASK = 21945;			// 删除任务
    public const short ON_CONSTR_CENTRE_REQUEST_TASK = 21946;			// 请求任务

    public const short ON_LOGIN_REWARD = 21962;				// 累计登录奖励
    public const short ON_GET_CONCH_COUNT = 21963;			// 请求海螺数量
    public const short ON_HOLD_DOLL = 21965;				// 抱抱娃娃	

    public const short ON_GET_FUND = 21966;					// 请求基金相关数据


    /// <summary>
    /// 21801 and 21802 follow ON_REQUEST_MAIL (21800) numerically, though declared well below it.
    /// </summary>
    public const short ON_GET_CARD_REWARD = 21801;			// 领取在线奖励卡
    public const short ON_REQUEST_CARD = 21802;				// 请求在线奖励卡的数据

    public const short ON_GET_ACTIVE_KNAP = 23101;			// 获取线上活动背包数据
    public const short ON_GET_ACTIVE_BUILD = 23102;			// 获取线上活动建筑数据
    public const short ON_EXCHANGE_ACTIVE_KNAP = 23103;		// 转换活动物品
    /// <summary>
    /// 23104 is the largest value here; a short holds at most 32767, and a larger literal assigned
    /// to a const short does not compile.
    /// </summary>
    public const short ON_BUILD_GET_REWARD = 23104;			// 建筑奖励获取

    /// <summary>
    /// 21305–21307 continue the 21301–21304 task codes numerically, though declared near the end.
    /// </summary>
    public const short ON_REQUEST_MAIN_TASK = 21305;		//获取主线任务
    public const short ON_COMPLETE_MAIN_TASK = 21306;		//完成主线任务
    public const short ON_SKIP_MAIN_TASK = 21307;			//跳过主线任务

    /// <summary>
    /// 22101–22103 are above ON_GET_ONLINE_GIFT (22004) and below the 23101 activity block.
    /// </summary>
    public const short ON_REQUEST_RECOVER = 22101;			//请求捞取数据
    public const short ON_COMPLETE_RECOVER = 22102;			//确认捞取
    public const short ON_CANCEL_RECOVER = 22103;			//抛回去海里

 }
