/*
 * Defines string constants for the network layer. ErrorStatus holds error keys, which
 * SimpleCallableHandler turns into display text through the language manager. NetStatus holds the
 * JSON field names read or written in requests and responses, such as the status code "sc", the
 * "rsp" array and the "msg" push messages that NetStatusHandler reads, plus keys for currency,
 * reward and cost values.
 */
using UnityEngine;

public class ErrorStatus
{
    public const string ON_TIMEOUT = "server_timeout";
    public const string ON_SERVER_MAINTAIN = "server_maintain";
}

public class NetStatus
{
    /// <summary>
    /// NetStatusHandler selects an item handler by this field, and SimpleCallableHandler writes
    /// -2000 here for local errors.
    /// </summary>
    public const string ON_STATUS_CODE = "sc";
    public const string ON_SIGN = "sign";
    public const string ON_ERROR_MSG = "errorMsg";
    public const string LANGUAGE = "lang";
    public const string MSG = "msg";
    public const string ROOT = "root";
    public const string GAME_PROFILE_ID = "gpId";
    public const string FRIEND_GAME_PROFILE_ID = "fGpId";
    public const string MAC_ADDRESS = "mac";
    public const string TOKEN = "token";
    public const string OPID = "opId";
    public const string RSP = "rsp";
    public const string PLATFORM_ID = "p";
    public const string PACKAGE_FLAG = "pf";

    public const string COIN = "coin";
    public const string MONEY = "money";
    public const string REPUTE = "repute";
    public const string EXP = "exp";
    public const string PP = "pp";
    public const string SOCIETY_FAME = "societyFame";
    public const string SOCIETY_DEVOTE = "societyDevote";
    public const string ADD_COIN = "addCoin";
    public const string ADD_MONEY = "addMoney";
    public const string ADD_REPUTE = "addRepute";
    public const string ADD_PP = "addPp";
    public const string COST_COIN = "costCoin";
    public const string COST_MONEY = "costMoney";
    public const string COST_REPUTE = "costRepute";
    public const string COST_PP = "costPp";
    public const string ADD_FAME = "addFame";
    public const string ADD_DEVOTE = "addDevote";
    public const string ADD_EXP = "addExp";

    public const string REWARD_INFO = "rewardInfo";
    public const string COST_INFO = "costInfo";

    //产品转换
    public const string TRANSFORMAT_INFO = "transformatInfo";
    public const string NOW_INFO = "nowInfo";

    public const string BUILD_REWARD_INFO = "updateInfo";

    public const string OPERATE_TIME = "operateTime";
    
}
