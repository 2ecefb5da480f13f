/// <summary>
/// Values step by five up to 30, then Pirate is 105; 0 names no member.
/// </summary>
public enum UIHitType
{
    Ship = 5,
    AirShip = 10,
    Centre = 15,
    Role = 20,
    Shipyard = 25,
    Exchange = 30,
    Pirate = 105,
}
