/*
 * Recomputes a skinned mesh's approximate bounds from its bones every frame through
 * MB3_MeshCombiner; Start caches the renderer and bones, and logs an error and stops if no
 * renderer exists.
 */
using UnityEngine;
using DigitalOpus.MB.Core;

public class MB2_UpdateSkinnedMeshBoundsFromBones : MonoBehaviour {
	private SkinnedMeshRenderer smr;
	private Transform[] bones;

	void Start(){
		smr = (SkinnedMeshRenderer) GetComponent<SkinnedMeshRenderer>();
		if (smr == null) {
			Debug.LogError("Need to attach MB2_UpdateSkinnedMeshBoundsFromBones script to an object with a SkinnedMeshRenderer component attached.");
			return;
		} 
		bones = smr.bones;
		smr.updateWhenOffscreen=true;
		smr.updateWhenOffscreen=false;
	}
	
	void Update(){
		if (smr != null) MB3_MeshCombiner.UpdateSkinnedMeshApproximateBoundsFromBonesStatic(bones, smr);
	}
}
