/*
 * Handles decoration buildings: an idle loop from awake, a click animation on tap without the base
 * tap handling, and on Collect the negated configured Environment value is added to EnvManager.
 */
using System;
using UnityEngine;

namespace Base
{
	public sealed class DecorationBuilding : BuildingDefinition
	{
		public DecorationBuilding (LSharpBehavior behavior) : base (behavior)
		{
			typeId = 3;
		}

		public override BuildingData OnAwake (Building build, BuildingInfo info)
		{
			build.PlayLoopAnimation ("idle", null, null);
			return new DecorationBuildingData (build, info);
		}

        public override void Collect(Building build)
        {
            base.Collect(build);
            EnvManager.Instance.AddEnvironment(build.config.Environment * -1);
        }

        public override void OnTap (Building build)
		{
			build.PlayClickAnimation (null);
		}
    }
}
