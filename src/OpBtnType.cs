/// <summary>
/// Values run 0 to 3 in order; Num is the default.
/// </summary>
public enum OpBtnType
{
    Num 	= 0,
    Excl 	= 1,	
    Anim 	= 2,
    AnimAndNum = 3,
}
