/*
 * Keeps a list of building tools, each added once. Close shuts every registered tool except the
 * one passed in, so opening one tool can close the others. With no argument it closes them all,
 * and null entries are skipped. Instance is set when the controller is created and cleared in
 * OnDestroy.
 */
using System.Collections.Generic;
using BJFramework;
using UnityEngine;
using BJDebug=BJFramework.BJDebug;
namespace Base
{
	public class BuildingToolsController: LMonoBehaviour
	{
        public static BuildingToolsController Instance;
        private List<IBuildingTool> tools = new List<IBuildingTool>();

		public BuildingToolsController(LSharpBehavior behavior):base(behavior)
		{
            Instance = this;
		}
        public override void OnDestroy()
        {
            Instance = null;
            base.OnDestroy();
        }
        public void Add(IBuildingTool tool)
        {
            if (!tools.Contains(tool))
                tools.Add(tool);
        }
        public void Close(IBuildingTool openTool = null)
        {
            foreach (IBuildingTool tool in tools)
            {
                if (tool != null && tool != openTool)
                    tool.Close();
            }
        }
	}
}
