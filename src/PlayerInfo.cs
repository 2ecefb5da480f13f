/// <summary>
/// The logged-in player's profile: BaseUserInfo as the first scene holds it.
/// </summary>
public class PlayerInfo : BaseUserInfo
{
    /// <summary>
    /// Null until a PlayerInfo has woken.
    /// </summary>
    public static PlayerInfo GetInstance()
    {
        return instance_ as PlayerInfo;
    }
}
