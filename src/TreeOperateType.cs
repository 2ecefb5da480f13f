public enum TreeOperateType
{
    /// <summary>
    /// None is 0 and means no operation.
    /// </summary>
    None		= 0,
    Reap 		= 1,	// 收获
    HelpMe		= 2,	// 救救我
    UpRoot		= 3,	// 铲除
}
