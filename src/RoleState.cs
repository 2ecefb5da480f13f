/// <summary>
/// None is 0 and means locked, so a new role starts locked.
/// </summary>
public enum RoleState
{
    None, 		    //未解锁
    Idle, 		    //未工作
    Work, 		    //工作中
    Finish,         //已完成但是还没领取
}
