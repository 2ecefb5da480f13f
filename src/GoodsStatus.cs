/// <summary>
/// Listed goods states from 0 to 2; Selling is the default.
/// </summary>
public enum GoodsStatus
{
    Selling = 0,
    Sold = 1,
    OutOfTime = 2
}
