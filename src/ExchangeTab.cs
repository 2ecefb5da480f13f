/// <summary>
/// Exchange screen tabs: Sell is 0 and the default, Buy is 1.
/// </summary>
public enum ExchangeTab
{
    Sell = 0,
    Buy = 1
}
