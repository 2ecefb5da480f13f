/// <summary>
/// Five lowercase snake-case strings; INVITE_INIT and DO_GAME_REQUEST carry a prefix their names
/// lack.
/// </summary>
public static class SDKEvent 
{
    public const string FACEBOOK_LOGIN = "facebook_login";
    public const string FACEBOOK_LOGOOUT = "facebook_logout";
    public const string FACEBOOK_FIRST_BIND = "facebook_first_bind";
    public const string INVITE_INIT = "facebook_invite";
    public const string DO_GAME_REQUEST = "facebook_do_game_request";
}
