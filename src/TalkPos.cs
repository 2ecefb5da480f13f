/// <summary>
/// 聊天框位置
/// </summary>
public enum TalkPos
{
    /// <summary>
    /// Starts at 1; zero is no position.
    /// </summary>
    Left = 1,
    Right = 2,
}
