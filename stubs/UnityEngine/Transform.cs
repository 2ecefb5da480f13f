// Stands in for UnityEngine.Transform: the object tree, paths, and local/world position, rotation and scale through the parents.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parent_;
        Vector3 localPosition_ = Vector3.zero;
        Quaternion localRotation_ = Quaternion.identity;
        Vector3 localScale_ = Vector3.one;

        public Vector3 localPosition { get { return localPosition_; } set { localPosition_ = value; } }
        public Quaternion localRotation { get { return localRotation_; } set { localRotation_ = value; } }
        public Vector3 localScale { get { return localScale_; } set { localScale_ = value; } }
        public Vector3 localEulerAngles { get { return localRotation_.eulerAngles; } set { localRotation_ = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return parent_ == null ? localPosition_ : parent_.TransformPoint(localPosition_); }
            set { localPosition_ = parent_ == null ? value : parent_.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parent_ == null ? localRotation_ : parent_.rotation * localRotation_; }
            set { localRotation_ = parent_ == null ? value : Quaternion.Inverse(parent_.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 lossyScale { get { return parent_ == null ? localScale_ : Vector3.Scale(parent_.lossyScale, localScale_); } }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            for (Transform t = this; t != null; t = t.parent_)
                p = t.localPosition_ + t.localRotation_ * Vector3.Scale(t.localScale_, p);
            return p;
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parent_ != null) p = parent_.InverseTransformPoint(p);
            p = Quaternion.Inverse(localRotation_) * (p - localPosition_);
            return new Vector3(Div(p.x, localScale_.x), Div(p.y, localScale_.y), Div(p.z, localScale_.z));
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }


        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir, worldUp);
        }
        public void LookAt(Transform target) { LookAt(target.position); }

        public void Rotate(Vector3 eulers) { localRotation_ = localRotation_ * Quaternion.Euler(eulers); }
        public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }

        // The tree.
        public Transform parent { get { return parent_; } set { SetParent(value, true); } }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parent_ != null) t = t.parent_;
                return t;
            }
        }

        public int childCount { get { return children.Count; } }
        /// <summary>
        /// A bad index throws ArgumentOutOfRangeException here. Unity throws UnityException.
        /// </summary>
        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parent_) return;
            bool wasRoot = parent_ == null;
            Link(p, worldPositionStays);
            if (gameObject.live && (p == null) != wasRoot)
            {
                if (p == null) Scenes.AddRoot(gameObject);
                else Scenes.RemoveRoot(gameObject);
            }
            if (p != null && p.gameObject.live && !gameObject.live) Scenes.MakeLive(gameObject, false);
            else gameObject.Refresh();
        }

        // Moves this object under p, keeping its world placement or its local values; no activation.
        internal void Link(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            if (parent_ != null) parent_.children.Remove(this);
            parent_ = p;
            if (p != null) p.children.Add(this);
            if (!worldPositionStays) return;
            position = pos;
            rotation = rot;
            Vector3 ps = p == null ? Vector3.one : p.lossyScale;
            localScale_ = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
        }

        // Find: a descendant by a path of child names separated by '/'.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children)
                    if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public Transform FindChild(string path) { return Find(path); }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.parent_)
                if (t == p) return true;
            return false;
        }



        /// <summary>
        /// Walks a copy of the children, so reparenting during the loop skips none here. Unity's
        /// enumerator reads the live children by index.
        /// </summary>
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        internal void CopyLocal(Transform from)
        {
            localPosition_ = from.localPosition_;
            localRotation_ = from.localRotation_;
            localScale_ = from.localScale_;
        }
    }
}
