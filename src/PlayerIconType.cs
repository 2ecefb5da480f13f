
/// <summary>
/// Values 0 to 2 are chosen by where the icon comes from.
/// </summary>
public enum PlayerIconType
{
    Player 		= 0, 		//我的头像
    FbPlayer 	= 1,		//fb玩家头像
    FbdownLoad 	= 2,		//服务器下载的fb玩家头像
}
