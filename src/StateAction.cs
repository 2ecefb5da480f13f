/// <summary>
/// Base state action
/// </summary>
public class StateAction
{
    /// <summary>
    /// Starts true; StopUpdate clears it, and nothing in this class sets it back.
    /// </summary>
    protected bool isUpdate_ = true;

    /// <summary>
    /// 進状态的回调，用来开始state内部的行为.
    /// </summary>
    public virtual void OnEnter()
    {
    }

    /// <summary>
    /// 呼叫这个方法离开状态
    /// </summary>
    public virtual void OnExit()
    {
    }

    /// <summary>
    /// 停止所有更新
    /// </summary>
    public void StopUpdate()
    {
        this.isUpdate_ = false;
    }
}
