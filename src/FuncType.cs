using UnityEngine;

/// <summary>
/// Starts at 1, so a value of 0 names no function.
/// </summary>
public enum FuncType
{
    // 商船选择订单
    Func_Order = 1,
    // 货物指引头像
    Func_Vip_Face = 2,
    // 聊天对象有cd时间,自己没有
    Func_ChatCD = 3,
    //商船中可查看订单预览图
    Func_Order_Preview = 4,
    //聊天时有气泡
    Func_Chat_Bubble = 5,
    //可查看未解锁餐桌
    Func_Shop_Unlock = 6
}
