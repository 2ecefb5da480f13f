/// <summary>
/// Holds string constants, nearly all lowercase snake case, and a string comparison sees their
/// text, not their C# names. .NET string equality is ordinal and case-sensitive by default, so the
/// few values with capitals, and the values whose wording departs from their names, must be copied
/// exactly. Each value is distinct.
/// </summary>
public static class SceneEvent
{
    public const string FETCH_PLAYER_INFO = "fetch_player_info";
    /// <summary>
    /// ui_init_over here and ui_init_complete (UI_INIT_COMPLETE) below are separate strings, so
    /// neither matches the other.
    /// </summary>
    public const string UI_INIT_OVER = "ui_init_over";
    public const string PLAYER_INFO_CLEAR = "player_info_clear";
    public const string FETCH_VISIT_INFO = "fetch_visit_info";
    public const string VISIT_INFO_CLEAR = "visit_info_clear";
    public const string COST_INFO_EVENT = "cost_info_event";
    public const string DROP_INFO_EVENT = "drop_info_event";
    /// <summary>
    /// The value ends in a capital E, unlike the lowercase pattern of its neighbours.
    /// </summary>
    public const string REFRESH_GIFT_EVENT = "refresh_gift_Event";


    public const string REFRESH_TEMP_WAREHOUSE_EVENT = "refresh_temp_warehouse_event";


    public const string FETCH_CHAT_INFO = "fetch_chat_info";
    public const string SIGNIN_SUCCEED = "signin_succeed";
    public const string REFRESH_STORE_SUCCEED = "refresh_store_succeed";
    public const string BUY_STORE_ITEM = "buy_store_item";

    /// <summary>
    /// The only all-uppercase value, and it is identical to its constant name.
    /// </summary>
    public const string BUY_GUILD_SHOP_ITEM = "BUY_GUILD_SHOP_ITEM";
    public const string OP_BUTTON_ANIMATION = "op_button_animation";

    ///Data
    public const string FETCH_DAILYTASKINFO = "fetch_dailyTaskInfo";
    public const string REFRESH_EVERYDAY_TIP = "refresh_everyday_tip";
    public const string REFRESH_ACHIEVE_TIP = "refresh_achieve_tip";
    /// <summary>
    /// The value is mixed-case, like fetch_dailyTaskInfo above.
    /// </summary>
    public const string FETCH_MAINTASK_VALUE = "fetch_mainTask_value";

    public const string GUIDE_INIT_EVENT = "guide_init_event";
    public const string GUIDE_CONTINUE_EVENT = "guide_continue_event";
    public const string GUIDE_NETWORK_EVENT = "guide_network_event";
    public const string GUIDE_SEND_EVENT = "guide_send_event";
    public const string GUIDE_START_EVENT = "guide_start_event";

    /// <summary>
    /// start_new_scene1 differs from START_NEW_SCENE's start_new_scene only by the trailing 1, so
    /// they are distinct strings.
    /// </summary>
    public const string START_NEW_SCENE1 = "start_new_scene1";
    public const string UI_CLOSE = "ui_close";
    public const string CLOSE_SELL_PANEL = "close_sell_panel";
    public const string ANEW_LOAD = "anew_load";
    public const string REFRESH_TEMP_ITEM = "refresh_temp_item";
    public const string CLOSE_TEMP_PANEL = "close_temp_panel";

    public const string PRE_START_NEW_SCENE = "pre_start_new_scene";    //场景加载前通知，相应场景资源卸载
    public const string START_NEW_SCENE = "start_new_scene";    //场景开始加载时调用此常量所指字段，用以相应加载资源过程展示
    public const string END_SCENE = "end_scene";                //场景跳转时所要调用的最后一个事件 
    public const string EDITOR_MODEL = "editor_model";          //进入场景编辑模式

    public const string PLAYER_LEVEL_UP = "player_level_up";    //当玩家升级后调用此事件
    public const string ACROSS_DAY = "across_day";              //跨天调用
    public const string NOTIF_UI = "notif_ui";                  //mainLayout通知
    public const string UI_INIT_COMPLETE = "ui_init_complete";  //UI层初始化完成
    public const string MAP_NODE_MANAGER_INIT_OVER = "map_node_manager_init_over";      //mapNodeManager 初始化完毕后

    /// <summary>
    /// The name and the value put the words in opposite order: prepare_ocean.
    /// </summary>
    public const string OCEAN_PREPARE = "prepare_ocean";        //海洋渐变
    public const string NOTIFY_EVENT = "notify_event";          //一些特殊建筑的小红点
    public const string ROAD_BUILD_MOVE = "road_build_move";    //道路建造传递鼠标手势
    public const string BUILD_INIT_FINISH = "build_init_finish";    //建筑金币最后刷新计算完成
    public const string TRADEISLAND_GUIDE = "tradeisland_guide";    //商栈的引导
    public const string UI_HIT_EVENT = "ui_hit_event";              //使用按钮发出等候消息

    /// <summary>
    /// Named DAILY, but the value is taskpanel_active_day_guide.
    /// </summary>
    public const string TASKPANEL_DAILY_GUIDE = "taskpanel_active_day_guide";           //每日活动引导
    public const string TASKPANEL_ACHIEVE_GUIDE = "taskpanel_achieve_guide";            //成就引导
    public const string TASK_NOTIFY = "task_notify";                //增加任务接收

    public const string ADD_TASK_INFO_VALUE = "add_task_info_value";                    // 任务增加数据
    public const string SET_TASK_INFO_VALUE = "set_task_info_value";                    // 任务设置数据
    /// <summary>
    /// Named ENABLE_TASK_TRIGGER, but the value is check_task_trigger.
    /// </summary>
    public const string ENABLE_TASK_TRIGGER = "check_task_trigger";                     // 成就可以触发

    public const string LOAD_COMMON_RES_FINISH = "load_common_res_finish";              //加载公共资源完成

    public const string ACTIVE_TIP_NOTIFY = "active_tip_notify";        //活动气泡

    public const string GET_UID_FINISH_BY_THIRD = "get_uid_finish_thid";        // 根据第三方账号 获取奖杯之前

    public const string FESTIVAL_ACTIVE_START = "festival_active_start";        // 节日活动开始
    public const string FESTIVAL_ACTIVE_END = "festival_active_end";            //节日活动结束
}
