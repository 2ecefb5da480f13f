/*
 * Attaches a RoadBuildPerform to the building and forwards Clear and Reset to it.
 */
using UnityEngine;

namespace Base
{
    public class RoadBuildingData: BuildingData
    {
        private RoadBuildPerform perform;
        public RoadBuildingData(Building b, BuildingInfo info):base(b, info)
        {
            this.perform = RoadBuildPerform.AddPerform(b);
        }

        public override void Clear()
        {
            base.Clear();
            // The perform is cleared after the base data.
            this.perform.Clear();
        }

        public void Reset()
        {
            this.perform.Reset();
        }

    }
}
