/// <summary>
/// Growing is 0, so an unset tree reads as growing.
/// </summary>
public enum TreesState
{
    Growing 	= 0,	//生长
    Reap 		= 1,	//成熟,待收获
    /// <summary>
    /// FeignDeath (2) and Die (4) are different states; a tree can come back only from the first.
    /// </summary>
    FeignDeath 	= 2,	//假死
    WaitLive 	= 3,	//等待生长
    Die 		= 4,	//死亡
    Uproot      = 5,    //铲除的        
}
