// Stands in for Unity's Instantiate copy: the tree, its components' serialized fields, references inside the tree moved to the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly object Skip = new object();

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject source = original as GameObject;
            if (source == null && original is Component) source = ((Component)original).gameObject;
            if (source == null)
            {
                Object asset = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, asset, map, 0);
                asset.name = original.name + "(Clone)";
                return asset;
            }
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> p in map)
                if (p.Key is Component && !(p.Key is Transform)) CopyFields(p.Key, p.Value, map, 0);
            Transform t = copy.transform;
            if (parent != null)
            {
                if (worldSpace) { t.position = source.transform.position; t.rotation = source.transform.rotation; }
                t.Link(parent, worldSpace);
            }
            if (position != null) { t.position = position.Value; t.rotation = rotation.Value; }
            if (parent == null) Scenes.MakeLive(copy, true);
            else if (parent.gameObject.live) Scenes.MakeLive(copy, false);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name, false);
            go.activeSelfValue = source.activeSelfValue;
            go.tag = source.tag;
            go.layer = source.layer;
            go.transform.CopyLocal(source.transform);
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                if (c is Behaviour) ((Behaviour)copy).enabled = ((Behaviour)c).enabled;
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
                CopyTree(child.gameObject, map).transform.Link(go.transform, false);
            return go;
        }

        // The fields Unity serializes: public or [SerializeField], not static, readonly or [NonSerialized].
        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = from.GetType(); t != null && (t.Assembly != typeof(Object).Assembly || IsEngineComponent(t)); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    object v = Copy(f.GetValue(from), map, depth);
                    if (v != Skip) f.SetValue(to, v);
                }
            }
        }

        // The engine's own components other than the base classes keep their settings in serialized fields too.
        static bool IsEngineComponent(Type t)
        {
            return t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour)
                && t != typeof(Transform) && t != typeof(ScriptableObject) && typeof(Object).IsAssignableFrom(t);
        }

        static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            // A null field of a [Serializable] class stays null in the copy here. Unity's
            // serializer fills such a field with a new instance.
            if (v == null) return null;
            Object o = v as Object;
            if (!ReferenceEquals(o, null))
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type type = v.GetType();
            // Every struct is copied as it stands here. Unity serializes only the structs it knows
            // and those marked [Serializable], so other structs come out of its Instantiate at
            // their defaults.
            if (type.IsPrimitive || type.IsEnum || v is string || type.IsValueType) return v;
            // A value nested deeper than this is left out of the copy. Unity's serializer stops at
            // a depth limit of ten.
            if (depth > 7) return Skip;
            // Arrays of arrays and lists of lists are copied here too, though Unity does not
            // serialize them.
            if (type.IsArray)
            {
                Array a = (Array)v;
                Array b = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object x = Copy(a.GetValue(i), map, depth + 1);
                    if (x != Skip) b.SetValue(x, i);
                }
                return b;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object e in (IList)v)
                {
                    object x = Copy(e, map, depth + 1);
                    list.Add(x == Skip ? null : x);
                }
                return list;
            }
            if (!type.IsDefined(typeof(SerializableAttribute), false) || v is Delegate || v is IDictionary) return Skip;
            object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }
}
