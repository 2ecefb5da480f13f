/// <summary>
/// Message protocol.
/// 协议
/// </summary>
public static class MessageProtocol
{
    /// <summary>
    /// The addfriend message.
    /// </summary>
    public const short ADDFRIEND_MESSAGE = 1;

    /// <summary>
    /// The world chat message.
    /// </summary>
    public const short WORLD_CHAT_MESSAGE = 2;

    /// <summary>
    /// The private chat message.
    /// </summary>
    public const short PRIVATE_CHAT_MESSAGE = 3;

    /// <summary>
    /// The delete friend message.
    /// </summary>
    public const short DELETE_FRIEND_MESSAGE = 4;

    /// <summary>
    /// The animal message.
    /// </summary>
    public const short ANIMAL_MESSAGE = 5;

    /// <summary>
    /// The exchange sold.
    /// </summary>
    public const short EXCHANGE_SOLD = 6;

    /// <summary>
    /// 赠花
    /// </summary>
    public const short RECEIVE_FLOWER = 7;

    /// <summary>
    /// Codes run 1 to 15 with no gaps and no 0. Const values are copied into callers when compiled,
    /// so keep each number fixed once in use.
    /// </summary>
    public const short EXCHANGE_ORDER_SOLD = 8;

    public const short NEWEST_BUY_MSG = 9;

    /// <summary>
    /// 树枯萎
    /// </summary>
    public const short TREE_RESCUR = 10;
    
    /// <summary>
    /// 玩家购买物品
    /// </summary>
    public const short BUY_INFO = 11;
    
    /// <summary>
    /// 帮助飞艇
    /// </summary>
    public const short AIRSHIP_HELP = 12;

    /// <summary>
    /// The record message.
    /// </summary>
    public const short RECORD_MESSAGE = 13;

    /// <summary>
    /// 推送，删除好友邮件
    /// </summary>
    public const short GET_MAIL_MESSAGE = 14;

    /// <summary>
    /// 节日推送
    /// </summary>
    public const short FESTIVAL = 15;
}

/// <summary>
/// Holds only the key string, while the message codes live in MessageProtocol.
/// </summary>
public static class MessageStatus
{
    /// <summary>
    /// The exact spelling of this string matters for any lookup by it.
    /// </summary>
    public const string TYPE = "type";
}
