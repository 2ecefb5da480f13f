// Stands in for DigitalOpus.MB.Core.MB3_MeshCombiner (the mesh-baking plug-in): sets a skinned mesh's bounds
// to the box around its bones.
using UnityEngine;

namespace DigitalOpus.MB.Core
{
    public class MB3_MeshCombiner
    {
        public static void UpdateSkinnedMeshApproximateBoundsFromBonesStatic(Transform[] bones, SkinnedMeshRenderer smr)
        {
            if (bones.Length == 0)
            {
                return;
            }
            Bounds b = new Bounds(smr.transform.InverseTransformPoint(bones[0].position), Vector3.zero);
            foreach (Transform bone in bones)
            {
                b.Encapsulate(smr.transform.InverseTransformPoint(bone.position));
            }
            smr.localBounds = b;
        }
    }
}
