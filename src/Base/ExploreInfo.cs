/*
 * Tracks the player's single current explore event, which may be empty, and fires OnExploreChange
 * when the event is replaced or completed. Update reads the event type and builds the matching
 * help, pirate, box or exp info from the same JSON. Reading IsNull also retires pirate and box
 * events that have expired.
 */
using System;
using UnityEngine;

namespace Base {
	public class ExploreInfo {
		public SystemDelegate.VoidDelegate OnExploreChange;

		private bool isNull = false;
		/// <summary>
		/// Reading this property can change state: an expired pirate or box event is completed
		/// here, which clears Entity and fires OnExploreChange.
		/// </summary>
		public bool IsNull {
			get {
				if (!isNull && Type==ExploreType.Pirate && !PirateInfo.IsSave()) {
					Completed ();
				}
				if (!isNull && Type==ExploreType.Box && !BoxInfo.IsSave()) {
					Completed ();
				}
				return isNull;
			}
		}
		
		public ExploreType Type {get; private set; }
		public OceanType Ocean {get; private set; }
		public ExploreExpInfo ExpInfo {get; private set; }
		public ExploreBoxInfo BoxInfo {get; private set;}
		public ExploreHelpInfo HelpInfo {get; private set;}
		public ExplorePirateInfo PirateInfo {get; private set;}
		
		public GameObject Entity;


		public ExploreInfo(JsonValue json) {
			if (json.Get("eventType").GetInt() == 0) {
				isNull = true;
				return;
			}
			
			Update (json);
		}

		public void Update(JsonValue json) {
			// An eventType of 0 means no event; this path marks the event empty without firing
			// OnExploreChange.
			if (json.Get("eventType").GetInt() == 0) {
				isNull = true;
				return;
			}
			
			Type = (ExploreType)json.Get("eventType").GetInt();
			isNull = false;
			Ocean = (OceanType)json.Get("mapType").GetInt();
			Vector3 pos = new Vector3(json.Get("posX").GetFloat(), 0, json.Get("posY").GetFloat());
			// Only the info for the new type is replaced; info objects of the other types keep
			// their old values.
			if (Type == ExploreType.Help) {
				HelpInfo = new ExploreHelpInfo(json.Get("exploreInfo"), pos);
			}
			else if (Type == ExploreType.Pirate) {
				PirateInfo = new ExplorePirateInfo(json.Get("exploreInfo"));
			}
			else if (Type == ExploreType.Box) {
				// The box always counts as the player's own, and its ocean and position come from
				// this outer JSON, overwriting the x and y read from its own entry.
				BoxInfo = new ExploreBoxInfo(json.Get("exploreInfo"), true);
				BoxInfo.SetPos(Ocean, pos);
			}
			else if (Type == ExploreType.Exp) {
				ExpInfo = new ExploreExpInfo(pos);
			}

			if (OnExploreChange != null) OnExploreChange();
		}

		public void Completed()
		{
			isNull = true;
			Entity = null;
			if (OnExploreChange != null) OnExploreChange();
		}
	}
}
