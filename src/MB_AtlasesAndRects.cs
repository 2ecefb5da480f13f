/*
 * Serializable bundle of atlas textures, per-material rects and texture property names.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MB_AtlasesAndRects {
	public Texture2D[] atlases;
	public Dictionary<Material,Rect> mat2rect_map;
	public string[] texPropertyNames;
}
