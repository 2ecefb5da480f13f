// Stands in for Holoville.HOTween.Plugins.PlugVector3Path: a Vector3 tween along waypoints.
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween.Plugins
{
    public class PlugVector3Path
    {
        readonly Vector3[] points;
        readonly PathType pathType;

        public PlugVector3Path(Vector3[] points, PathType pathType)
        {
            this.points = points;
            this.pathType = pathType;
        }

        // The path from the start value through the waypoints (offsets from the start when relative).
        internal float[][] Polyline(float[] start, bool relative)
        {
            List<float[]> nodes = new List<float[]> { start };
            foreach (Vector3 p in points)
            {
                float[] node = Values.ToFloats(p);
                for (int i = 0; relative && i < node.Length; i++)
                {
                    node[i] += start[i];
                }
                nodes.Add(node);
            }
            return pathType == PathType.Curved ? Values.Curve(nodes.ToArray()) : nodes.ToArray();
        }
    }
}
