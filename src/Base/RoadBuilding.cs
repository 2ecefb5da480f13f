/*
 * Road building, type 5, that holds back road performs and road-move broadcasts until the global
 * build_init_finish event sets the static IsInitFinish flag. Performs added earlier are queued,
 * then started in order when the event fires.
 */
using System.Collections.Generic;

namespace Base
{
	public class RoadBuilding : BuildingDefinition
	{
		public static bool IsInitFinish = false;
		
		private List<RoadBuildPerform> performList = new List<RoadBuildPerform>();

		public RoadBuilding(LSharpBehavior behavior) : base(behavior)
		{
			typeId = 5;
			// Every new instance resets the shared flag, so broadcasts pause until the next init
			// event.
			IsInitFinish = false;
			EventNotificationCenter.GetInstance().AddListener("build_init_finish", OnBuildInitFinish);
		}
		
		public override BuildingData OnAwake(Building build, BuildingInfo info)
		{
			return new RoadBuildingData(build, info);
		}
		
		private void OnBuildInitFinish()
		{
			EventNotificationCenter.GetInstance().RemoveListener("build_init_finish", OnBuildInitFinish);
			for (int i = 0; i < performList.Count; i++)
				performList[i].Init();
			performList.Clear();
			IsInitFinish = true;
		}
		
		protected override void Clear()
		{
			base.Clear();
            // The handler unsubscribes itself when it fires, so removal is needed only before init
            // finishes.
            if(!IsInitFinish)
            {
			    EventNotificationCenter.GetInstance().RemoveListener("build_init_finish", OnBuildInitFinish);
            }
		}

		public void AddPerform(RoadBuildPerform p)
		{
			if (IsInitFinish)
				p.Init();
			else
				performList.Add(p);
		}
		
		public override void OnSetPosition(Building build)
		{
			// Buildings in editor status or with ID 0 skip position handling and the broadcast.
			if (build.editorStatus || build.ID == 0)
				return;
			base.OnSetPosition(build);
			Broadcast(build, false);
		}

		public override void OnEditor(Building build)
		{
			if (build.data != null)
				((RoadBuildingData) build.data).Reset();
		}

		public override void Collect(Building build)
		{
			base.Collect(build);
			// Collecting a road takes away its config environment by adding the negative amount.
			EnvManager.Instance.AddEnvironment(build.config.Environment * -1);
			Broadcast(build, true);
		}

		public override void OnRelease(Building build)
		{
			base.OnRelease(build);
			Broadcast(build, false);
		}

		private void Broadcast(Building build, bool isRemove)
		{
			if (IsInitFinish)
				EventNotificationCenter.GetInstance().Broadcast("road_build_move", build, isRemove);
		}
	}
}
