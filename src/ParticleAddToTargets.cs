/*
 * On Start, replaces each target with a new copy of preReplaceParticle under the same parent, with
 * the target's local position, scale and rotation.
 */
using UnityEngine;

public class ParticleAddToTargets : MonoBehaviour {

    public GameObject preReplaceParticle;//用来copy
    public GameObject[] targetParticles;//需要替换的目标粒子

	void Start () {
        if (targetParticles != null)
        {
            foreach (var target in targetParticles)
            {
                Replace(target);
            }
        }
	}

    private void Replace(GameObject target)
    {
        var localPos = target.transform.localPosition;
        var localScale = target.transform.localScale;
        var localrotation = target.transform.localRotation;
        var parent = target.transform.parent;
        // Destroy is deferred to the end of the frame, and the transform values were already read.
        Destroy(target.gameObject);
        var particleInst = (GameObject)GameObject.Instantiate(preReplaceParticle);
        particleInst.transform.parent = parent;
        particleInst.transform.localPosition = localPos;
        particleInst.transform.localScale = localScale;
        particleInst.transform.localRotation = localrotation;
    }
}
