/// <summary>
/// Parameter of the "FETCH_PLAYER_INFO_int" event: which part of the player's information was fetched.
/// </summary>
public class FetchPlayerInfoParam
{
    public enum type
    {
        getBasicInfo
    }
}
