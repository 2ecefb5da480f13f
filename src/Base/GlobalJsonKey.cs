/*
 * Collects string constants in one static class; callers get the exact text, so any string lookup
 * compares that text and not the C# name. Being const, each string is inlined at compile time into
 * the code that uses it. Every value is distinct, but several differ in wording or capitalisation
 * from their names, so check the value before relying on a name.
 */
namespace Base
{
    /// <summary>
    /// Static, so it cannot be instantiated or hold state; it only carries the constants below.
    /// </summary>
    public static class GlobalJsonKey
    {
        /// <summary>
        /// This value begins lowercase while HERO_PRO_VALUE_MAX's begins uppercase; values mix both
        /// styles, so copy the exact case when adding a sibling.
        /// </summary>
        public const string EnvironmentValue = "environmentValue";
        public const string HERO_PRO_VALUE_MAX = "HeroProValueMax";
        public const string WORLD_CHAT_MAX_COUNT = "WorldChatMaxCount";
        public const string WORLD_CHAT_CD = "WorldChatCD";
        /// <summary>
        /// CHAT_LENGTH maps to chatContentMaxCount; name and text share no words, so trace uses by
        /// the constant, not by searching its name in data.
        /// </summary>
        public const string CHAT_LENGTH = "chatContentMaxCount";
        public const string BUY_CHAT_MAX = "BuyChatMax";
        public const string BUY_CHAT_RES_MAX = "BuyChatResMax";
        public const string BUY_CHAT_PRICE_RATIO_MAX = "BuyChatPriceRatioMax";
        public const string VIP_REDUCE_WORLD_CHAT_CD = "VipReduceWorldChatCD";
        public const string PRIVATE_CHAT_MAX_COUNT = "PrivateChatMaxCount";
        /// <summary>
        /// The name says ADD_ENV but the value ends in AddStep; renaming the constant leaves the
        /// string untouched.
        /// </summary>
        public const string ROLE_BUILD_ADD_ENV = "RoleBuildAddStep";
        public const string TRADE_ISLAND_TASK_CD = "TradeIslandTaskCD";
        public const string COIN_PRICE = "CoinPrice";
        public const string AIRSHIP_FLY_TIME = "AirShipFlyTime";
        public const string SHOP_REFRESH_ADD = "ShopRefreshAdd";
        public const string SHOP_REFRESH_BASE = "ShopRefreshStartPrice";
        public const string EXPLORE_MAX_TIMES = "ExploreTimes";
        public const string SHOP_GRID_BASE = "ShopBuildGridBase";
        public const string EXCHANGE_CANCEL_SOLD = "canelSold";
        public const string SHOP_BUY_GIFT_MAX = "ShopBuyGiftMax";
        public const string PIRATE_SAVE_TIME = "pirateOutTime";
        public const string OPEN_WORLD_BOX_TIMES = "OpenWorldBoxTimes";
        public const string CRUSADE_WORLD_PIRATE_TIMES = "CrusadePirateTimes";
        public const string WORLD_MAP_OPEN_LEVEL = "WorldMapOpenLevel";
        public const string FRIEND_MAX = "FriendLimit";
        public const string FANS_MAX = "FansLimit";
        public const string ATTENT_MAX = "AttentLimit";
        public const string MUSIC_VOLUME_SCALE = "MusicVolumeScale";
        public const string LANGUAGE_GROUP = "LanguageGroup";
        /// <summary>
        /// Named for a cost time, but the value is ExploreSpeed.
        /// </summary>
        public const string EXPLORE_REFRESH_COST_TIME = "ExploreSpeed";
        /// <summary>
        /// The value drops the CONFIG part of the name and is just CentreModel.
        /// </summary>
        public const string CENTRE_MODEL_CONFIG = "CentreModel";
        public const string WEEK_CARD = "WeekCard";
        public const string MONTH_CARD = "MonthCard";
        public const string FIRST_RECHARGE_LIST = "FirstRechargeList";
        public const string UI_ROLE_CONFIG = "UIRoleConfig";
        public const string TRADE_HIT_NUM = "TradeHitNum";
        public const string GIVE_FLOWER_REWARD = "GiveFlowerReward";
        /// <summary>
        /// The value starts lowercase while GIVE_FLOWER_REWARD's starts uppercase; .NET string
        /// equality is ordinal and case-sensitive by default, so the lowercase r is part of the
        /// key.
        /// </summary>
        public const string RECEIVE_FLOWER_REWARD = "receiveFlowerReward";
        public const string SCENE_MODEL_CLICK = "SceneModelClick";
        /// <summary>
        /// The value reverses the name's word order: blueColor.
        /// </summary>
        public const string COLOR_BLUE = "blueColor";
        public const string DROP_ANIMAL_LEVEL = "DropAnimalLevel";
        public const string CHAT_HOM_LEVEL = "ChatHomLevel";
        public const string CHAT_BTN_LEVEL = "ChatBtnLevel";
        public const string TALK_WORK_COUNT = "ConstrCentreWorkTalkCount";
        public const string TALK_IDLE_COUNT = "ConstrCentreTalkCount";
        public const string TALK_TIME = "ConstrCentreTalkTime";
        public const string TALK_TIME_INTERVAL = "ConstrCentreTalkTimeInterval";
        public const string FIRST_RECHARGE_HIT_LEVEL = "FirstRechargeHitLv";
        public const string ROLE_FINISH_DELAY = "RoleFinishDelay";
        public const string PRODUCT_FINISH_DELAY = "ProductFinishDelay";
        public const string OFFLINE_DELAY = "OfflineDelay";
        public const string PIRATE_CRUSADE_DELAY = "PirateCrusadeDelay";
        public const string OPEN_CHRISTMAS = "OpenChristmas";
        public const string OPEN_ORDER_LEVEL = "OpenOrderLevel";

        /// <summary>
        /// From here through OPEN_ONLINE_GIFT, lowercase-initial values such as
        /// buildOrderAddEnvRate sit beside uppercase-initial ones such as DropRateMax.
        /// </summary>
        public const string MEDAL_UNLOCK_LEVEL = "MedalUnlockLevel";
        public const string BUILD_ORDER_ADD_ENV_RATE = "buildOrderAddEnvRate";
        public const string COIN_REDUCE_RATE = "coinReduceRate";
        public const string LAND_BUILD_RATE = "landBuildRate";
        public const string DROP_RATE_MAX = "DropRateMax";
        public const string ROLE_REWARD_ADD_RATE = "RoleRewardAddRate";
        public const string ROLE_WORK_REWARD_RATE = "RoleWorkRewardRate";
        public const string FACEBOOK_LINK_REWARD = "FacebookLinkReward";
        public const string SHIP_REWARD_MIN = "shipRewardMin";
        public const string SHIP_REWARD_MAX = "shipRewardMax";
        public const string RARE_APPEAR_RATE = "rareAppearRate";
        public const string PLAYER_ICON_DOWNLOAD_URL = "playerPhotoDownloadUrl";
        public const string PLAYER_ICON_UPLOAD_URL = "playerIconUploadUrl";
        public const string FERTILIZER_REDUCE_TIME = "fertilizerReduceTime";
        public const string OPEN_ONLINE_GIFT = "OpenOnlineGift";

        public const string EXCHANGE_REFRESH_COST = "ExchangeRefreshCostMoney";
        public const string EXCHANGE_REFRESH_Time = "ExchangeRefreshTime";
        public const string SYSTEM_GPID          = "systemGpId";

        /// <summary>
        /// Min and Max keys are separate constants; nothing here ties a pair together or orders
        /// them, so each one stands on its own.
        /// </summary>
        public const string RECOVER_SCALE_MIN = "RecoverScaleMin";
        public const string RECOVER_SCALE_MAX = "RecoverScaleMax";
        public const string RECOVER_INTERVALS_MIN = "RecoverIntervalsMin";
        public const string RECOVER_INTERVALS_MAX = "RecoverIntervalsMax";

        /// <summary>
        /// These two values differ only in the digits embedded in the text; the digits are
        /// characters of the key, not a numeric field.
        /// </summary>
        public const string WAREHOUSE8000_RECOVER_NUM = "Warehouse8000RecoverNum";
        public const string WAREHOUSE8001_RECOVER_NUM = "Warehouse8001RecoverNum";

        public const string RECOVER_NUM_SCALE_MIN = "RecoverNumScaleMin";
        public const string RECOVER_NUM_SCALE_MAX = "RecoverNumScaleMax";

        /// <summary>
        /// RECOVER_DEFAULT and RECOVER_LIMIT_LEVEL have no Min/Max partner, unlike the Recover
        /// constants around them.
        /// </summary>
        public const string RECOVER_DEFAULT = "RecoverDefault";             
        public const string RECOVER_LIMIT_LEVEL = "RecoverLimitLevel";      
        public const string RECOVER_SHOW_TIME_MIN = "RecoverShowTimeMin";   
        public const string RECOVER_SHOW_TIME_MAX = "RecoverShowTimeMax";   

        public const string FACE_BOOK_INVITE_LIMIT = "FaceBookInviteLimit";
        public const string CHAT_LIST_LIMIT = "ChatListLimit";
        /// <summary>
        /// 建设中心完成飞行条件
        /// </summary>
        public const string CONSTR_CD_LIST = "OrderTime";
        /// <summary>
        /// The value is OrderNum, which shares the Order prefix of CONSTR_CD_LIST's value rather
        /// than the CONSTR wording of both names.
        /// </summary>
        public const string CONSTR_NUM_LIST = "OrderNum";
        /// <summary>
        /// The value ends in Count, not Limit.
        /// </summary>
        public const string FESTIVAL_EXCHANGE_LIMIT = "FestivalExchangeCount";
    }
}
