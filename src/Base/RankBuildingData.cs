/*
 * A building data type that adds nothing to BuildingData.
 */
using UnityEngine;

namespace Base
{
    public class RankBuildingData: BuildingData
    {
        public RankBuildingData(Building b, BuildingInfo info):base(b, info)
        {
        }
    }

}
