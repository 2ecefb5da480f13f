// 平台类型 
public enum PlatformType
{
    /// <summary>
    /// Dummy is 0, so an unset PlatformType field reads Dummy.
    /// </summary>
    Dummy		= 0,
    APPSTORE	= 1,
    GooglePlay	= 2,
    Galrotra		= 3,
    r2			= 4,
    GameView	= 5,
    Ixsavik		= 6,
    EvraTo		= 7,
}
