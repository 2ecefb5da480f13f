/**
 *  @brief   为导航系统提供的id
 *  使用方法：
 *  1.点击遮挡结束时：通知导航（触发，结束）
 *  2.打开新界面：通知导航（触发，弹界面）
 *  3.服务器反馈：通知导航（触发，返回数据）
 *  4.收获倒计时结束：通知导航（触发，执行下一步）
 *  5.拖拽：通知导航（开始，拖动中，结束）参数为Json格式
 *  6.等待切屏：通知导航（等待，时间）
 */
public class NavigationId
{
    public const int Achievement = 10008;
    public const int DailyTask = 10009;
    public const int SignIn = 10010;
    public const int TempWarehouse = 10017;
}
