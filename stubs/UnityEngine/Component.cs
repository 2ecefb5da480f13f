// Stands in for UnityEngine.Component and UnityEngine.Behaviour: the link to the GameObject, enabled, the lifecycle calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal bool awoken;

        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject == null ? null : gameObject.transform; } }

        public override string name
        {
            get { return gameObject == null ? base.name : gameObject.name; }
            set { if (gameObject == null) base.name = value; else gameObject.name = value; }
        }

        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public bool CompareTag(string t) { return gameObject.CompareTag(t); }

        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return gameObject.GetComponents(type); }
        public void GetComponents<T>(List<T> results) { gameObject.GetComponents(results); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type) { return gameObject.GetComponentInChildren(type); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { gameObject.GetComponentsInChildren(includeInactive, result); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return gameObject.GetComponentsInChildren(type, includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
        public Component GetComponentInParent(Type type) { return gameObject.GetComponentInParent(type); }

        public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObject.SendMessage(methodName, value, options); }

        internal virtual bool IsOn { get { return true; } }

        // The object became active in the hierarchy: Awake once, then OnEnable if enabled.
        internal void Activate()
        {
            if (!awoken)
            {
                awoken = true;
                Frames.Register(this);
                Messages.Call(this, "Awake");
                if (destroyed || !gameObject.activeNow) return;
            }
            if (IsOn) Messages.Call(this, "OnEnable");
        }

        internal virtual void Deactivate()
        {
            if (awoken && IsOn) Messages.Call(this, "OnDisable");
        }

        internal void Destroyed()
        {
            if (awoken) Messages.Call(this, "OnDestroy");
            destroyed = true;
            Frames.Unregister(this);
        }

        // Destroy of a single component: OnDisable, OnDestroy, then off its object.
        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (gameObject != null && gameObject.live && gameObject.activeNow) Deactivate();
            Destroyed();
            if (gameObject != null) gameObject.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        bool enabled_ = true;

        public bool enabled
        {
            get { return enabled_; }
            set
            {
                if (enabled_ == value) return;
                enabled_ = value;
                if (!awoken || gameObject == null || !gameObject.activeNow || destroyed) return;
                Messages.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled { get { return enabled_ && gameObject != null && gameObject.activeInHierarchy; } }

        internal override bool IsOn { get { return enabled_; } }
    }
}
