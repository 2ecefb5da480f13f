namespace Base
{
    /// <summary>
    /// Names are language lookup keys and must match the language table; the comments show the
    /// Chinese text.
    /// </summary>
    public enum LanguageFriendKeys
    {
        friend_giving,          //正在送花……
        friend_has_giving,      //已经送过花了
        friend_wait,            //请稍等
        friend_add,             //邀请好友
        friend_remain_flower,   //你还可以增加
        friend_fans_max,        //粉丝达到上限
        friend_max,             //好友已达上限
        friend_input_id,        //请输入用户名
        friend_flower_not_enough, //玫瑰数量不足
        friend_flower_already_give, //你已经送过玫瑰给这个人
        friend_flower_success,  //玫瑰花送上
        /// <summary>
        /// The key says add fail but the text shown means the request has been sent.
        /// </summary>
        friend_add_fail,        //请求已发出
        friend_remove_fail,     //移除失败
    }
}
