/*
 * Holds the map position of an experience explore event.
 */
using UnityEngine;

namespace Base {
	public class ExploreExpInfo {
		public Vector3 Pos {get; private set;}
		
		public ExploreExpInfo(Vector3 pos) {
			Pos = pos;
		}
	}
}
