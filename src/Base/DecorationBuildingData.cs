/*
 * Building data type that adds nothing to the base BuildingData.
 */
namespace Base
{
public sealed class DecorationBuildingData : BuildingData
{
    public DecorationBuildingData( Building b, BuildingInfo info )
        : base( b, info )
    {
    }
}
}
