// Stands in for DCM.DrawCallMinimizer (the mesh-combining plug-in): BuildImpl puts the meshes under its
// object into one object named objectName and turns the source renderers off (no mesh data is kept).
using UnityEngine;

namespace DCM
{
    public class DrawCallMinimizer : MonoBehaviour
    {
        public string objectName;

        public void BuildImpl()
        {
            GameObject combined = new GameObject(objectName);
            combined.transform.parent = transform.parent;
            foreach (Renderer r in GetComponentsInChildren<Renderer>())
            {
                r.enabled = false;
            }
        }
    }
}
