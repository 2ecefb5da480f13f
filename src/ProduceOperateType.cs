/// <summary>
/// Starts at 1, so zero is not a valid operation.
/// </summary>
public enum ProduceOperateType
{
    Produce = 1,  //生产
    Reap = 2,	  //收获
}
