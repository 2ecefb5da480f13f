/*
 * Serializable pairing of one combined material with its source materials.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MB_MultiMaterial {
	public Material combinedMaterial;
	public List<Material> sourceMaterials = new List<Material>();
}
