/// <summary>
/// Mow is 0, so an unset RoadConnectType field reads Mow.
/// </summary>
public enum RoadConnectType
{
    Mow 		= 0,
    Fences 		= 1,
    StoneRoad 	= 2,
    Wall		= 3
}
