// Stands in for UnityEngine.GameObject: components, activation (Awake, OnEnable, OnDisable), Find, messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool live;           // in the running world (a prefab asset is not)
        internal bool activeNow;      // activeInHierarchy as last told to the components
        internal bool keepOnLoad;     // DontDestroyOnLoad
        readonly Transform transform_;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool makeLive)
        {
            this.name = name;
            transform_ = new Transform();
            transform_.gameObject = this;
            components.Add(transform_);
            if (makeLive)
            {
                live = true;
                Scenes.AddRoot(this);
                activeNow = true;
            }
        }

        public Transform transform { get { return transform_; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is stored here, whereas Unity only allows layers 0 to 31 and reports an error
        /// for other values.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is stored and compared as it is, whereas Unity rejects setting a tag that is
        /// not defined in the project and reports an error when CompareTag is given one.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string t) { return tag == t; }

        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy
        {
            get
            {
                Transform p = transform_.parent;
                return activeSelfValue && (p == null || p.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            activeSelfValue = value;
            Refresh();
        }

        // Tells the components of this subtree whose active state changed (Awake first time, OnEnable, OnDisable).
        internal void Refresh()
        {
            if (!live || destroyed) return;
            bool now = activeInHierarchy;
            if (now != activeNow)
            {
                activeNow = now;
                foreach (Component c in components.ToArray())
                {
                    if (now) c.Activate();
                    else c.Deactivate();
                }
            }
            foreach (Transform child in transform_.children.ToArray())
                child.gameObject.Refresh();
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (FieldInfo f in req.GetType().GetFields())
                {
                    Type need = f.GetValue(req) as Type;
                    if (need != null && GetComponent(need) == null) AddComponent(need);
                }
            }
            // Unity refuses some types that get this far, such as a second Transform, or an
            // abstract type, for which Unity returns null; here the abstract type makes
            // CreateInstance throw, and a second Transform is added.
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (live && activeNow) c.Activate();
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }


        public Component[] GetComponents(Type type) { return components.FindAll(type.IsInstanceOfType).ToArray(); }
        public T[] GetComponents<T>() { return Array.ConvertAll(GetComponents(typeof(T)), c => (T)(object)c); }
        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponents<T>());
        }

        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            List<Component> found = new List<Component>();
            Collect(type, includeInactive, found, true);
            return found.Count > 0 ? found[0] : null;
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> found = new List<Component>();
            Collect(type, includeInactive, found, false);
            return found.ToArray();
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            result.AddRange(GetComponentsInChildren<T>(includeInactive));
        }
        public void GetComponentsInChildren<T>(List<T> result) { GetComponentsInChildren(false, result); }

        bool Collect(Type type, bool includeInactive, List<Component> found, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy) return false;
            foreach (Component c in components)
            {
                if (!type.IsInstanceOfType(c)) continue;
                found.Add(c);
                if (firstOnly) return true;
            }
            foreach (Transform child in transform_.children)
                if (child.gameObject.Collect(type, includeInactive, found, firstOnly)) return true;
            return false;
        }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = transform_; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                Component c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }


        // SendMessage calls the named method on every script of this object (one optional argument).
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour) received |= Messages.Send(c, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
        }


        // Find: an active object by name, or by a path of names separated by '/' ('/' first: from a root).
        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in Scenes.AllLive())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.transform_;
                int i = parts.Length - 1;
                while (i > 0 && t.parent != null && t.parent.name == parts[i - 1]) { t = t.parent; i--; }
                if (i == 0 && (!rooted || t.parent == null)) return go;
            }
            return null;
        }



        internal override void DestroyNow()
        {
            if (destroyed) return;
            bool wasActive = live && activeNow;
            if (wasActive)
            {
                activeNow = false;
                foreach (Component c in components.ToArray()) c.Deactivate();
            }
            foreach (Transform child in transform_.children.ToArray())
                child.gameObject.DestroyNow();
            foreach (Component c in components.ToArray()) c.Destroyed();
            if (transform_.parent != null) transform_.parent.children.Remove(transform_);
            else if (live) Scenes.RemoveRoot(this);
            destroyed = true;
        }
    }
}
