/*
 * Keeps the main UI's single-open tools. Tools register through Add, which ignores duplicates.
 * Close(openTool) closes every other registered tool and records in isToolActive whether a tool is
 * open. Instance is set by Init, not by the constructor, and is cleared in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
namespace Base
{
	public class MainUISingleToolController : LMonoBehaviour {

		public static MainUISingleToolController Instance;

		private List<IMainUISingleTool> tools = new List<IMainUISingleTool> ();

		public MainUISingleToolController(LSharpBehavior behavior) : base(behavior){}

		public void Init()
		{
			Instance = this;
		}

		public override void OnDestroy()
		{
			Instance = null;
			base.OnDestroy ();
		}

		public void Add(IMainUISingleTool tool)
		{
			if(!tools.Contains(tool))
			{
				tools.Add(tool);
			}
		}

		/// <summary>
		/// Close the specified openTool.
		/// </summary>
		/// <param name="openTool">Open tool.</param>
		public void Close(IMainUISingleTool openTool)
		{
			foreach(var item in tools)
			{
				if(item != openTool)
				{
					item.Close();
				}
			}
			// Passing null closes all tools and clears isToolActive.
			isToolActive = (openTool != null ? true : false);
		}
		public bool isToolActive = false;
	}
}
