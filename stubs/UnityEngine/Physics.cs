// Stands in for Unity's colliders and Physics.Raycast: rays against the colliders' world bounds (no simulation).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Behaviour
    {
        // The local box that the collider covers.
        internal virtual Bounds LocalBox { get { return new Bounds(Vector3.zero, Vector3.one); } }

        // The world-aligned box around the transformed local box.
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBox;
                Vector3 min = local.min, max = local.max;
                Bounds b = new Bounds(transform.TransformPoint(min), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z)));
                return b;
            }
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float d;
            if (!enabled || !gameObject.activeInHierarchy || !bounds.IntersectRay(ray, out d) || d > maxDistance) return false;
            hitInfo = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = this };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Bounds LocalBox { get { return new Bounds(center, size); } }
    }

    // No meshes here: a mesh collider covers the unit box of its object (shaped by the object's scale).
    public class MeshCollider : Collider
    {
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        /// <summary>
        /// Here this is always the collider's own transform, whereas Unity gives the transform of
        /// the attached Rigidbody when the collider has one.
        /// </summary>
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray) { return Raycast(ray, Mathf.Infinity); }
        public static bool Raycast(Ray ray, float maxDistance) { RaycastHit hit; return Raycast(ray, out hit, maxDistance); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }

        // Every hit collider, nearest first.
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                RaycastHit hit;
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out hit, maxDistance)) hits.Add(hit);
            }
            // Unity leaves the order of RaycastAll results undefined, but the sort here is what
            // lets Raycast take hits[0] as the nearest hit.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }
    }
}
