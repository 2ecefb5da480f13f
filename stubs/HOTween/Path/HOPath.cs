// Stands in for Holoville.HOTween.Path.HOPath: waypoints set on an object of a view, made into a path tween.
using Holoville.HOTween.Plugins;
using UnityEngine;

namespace Holoville.HOTween.Path
{
    public class HOPath : MonoBehaviour
    {
        public Vector3[] Points = new Vector3[0];
        public bool IsRelative;

        public PlugVector3Path MakePlugVector3Path()
        {
            return new PlugVector3Path(Points, PathType.Curved);
        }
    }
}
