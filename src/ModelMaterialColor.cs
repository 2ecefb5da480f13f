/*
 * On Start, switches off shadow casting and receiving on every skinned mesh below this object,
 * inactive ones included. It also tints each of their materials with color, which defaults to grey
 * at 200/255.
 */
using UnityEngine;

public class ModelMaterialColor : MonoBehaviour
{

	public Color color = new Color(200f/255f,200f/255f,200f/255f);
	
	// Use this for initialization
	void Start () {
		SkinnedMeshRenderer[] rds = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		for (int i = 0, imax = rds.Length; i < imax; ++i){
			SkinnedMeshRenderer smr = rds[i];
            smr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            smr.receiveShadows = false;
            for (int j = 0, jmax = smr.materials.Length; j < jmax; ++j)
            {
			    // Reading materials yields per-renderer material instances, so the tint leaves the
			    // shared material assets unchanged.
			    Material m = smr.materials[j];
			    m.color = color;
            }
		}
	}
}
