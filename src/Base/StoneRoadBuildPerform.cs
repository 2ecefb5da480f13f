/*
 * Keeps base behaviour, whose empty SetPerform shows no pieces.
 */
using Base;
using UnityEngine;

namespace Base
{
    public class StoneRoadBuildPerform : RoadBuildPerform
    {
        public StoneRoadBuildPerform(LSharpBehavior behavior) : base(behavior)
        {
        }
    }
}
