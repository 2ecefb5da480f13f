// Stands in for UnityEngine.Resources: assets from assets/Resources (views, text, bytes; blank art placeholders).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        static string Folder { get { return Path.Combine(Application.dataPath, "Resources"); } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type type)
        {
            string file = FindFile(path, type);
            string key = file == null ? path + "|" + type.FullName : type == typeof(TextAsset) ? file + "|text" : file;
            Object asset;
            if (cache.TryGetValue(key, out asset) && asset) return asset;
            // When no file matches, Unity returns null, but here Placeholder builds a blank object
            // for art types, so a missing texture or sound still loads as a non-null asset.
            asset = file == null ? Placeholder(path, type) : FromFile(file, path, type);
            if (asset != null && !type.IsInstanceOfType(asset)) asset = null;
            if (asset != null) cache[key] = asset;
            return asset;
        }

        // The file of a Resources path: the name without its extension, as Unity matches it.
        static string FindFile(string path, Type type)
        {
            string full = Path.Combine(Folder, path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            string name = Path.GetFileName(full);
            string[] files = Directory.GetFiles(dir, name + ".*");
            foreach (string f in files)
                if (Path.GetFileNameWithoutExtension(f) == name && (type == typeof(TextAsset) || f.EndsWith(".json"))) return f;
            foreach (string f in files)
                if (Path.GetFileNameWithoutExtension(f) == name) return f;
            return null;
        }

        static Object FromFile(string file, string path, Type type)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            if (type != typeof(TextAsset) && file.EndsWith(".json"))
            {
                string json = File.ReadAllText(file);
                if (Views.IsView(json)) return Views.LoadAsset(json, name);
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
                return new TextAsset(File.ReadAllBytes(file)) { name = name };
            return Placeholder(path, type);
        }

        // Art (textures, sounds, materials...) is not here: a blank one of the asked type.
        static Object Placeholder(string path, Type type)
        {
            if (type.IsAbstract || type == typeof(Object) || type == typeof(GameObject) || type == typeof(TextAsset)
                || typeof(Component).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type))
                return null;
            Object o = (Object)Activator.CreateInstance(type, true);
            o.name = Path.GetFileName(path);
            return o;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> found = new List<T>();
            string dir = Path.Combine(Folder, path);
            if (Directory.Exists(dir))
            {
                foreach (string f in Directory.GetFiles(dir))
                {
                    T asset = Load(Path.Combine(path, Path.GetFileNameWithoutExtension(f)), typeof(T)) as T;
                    if (asset != null && !found.Contains(asset)) found.Add(asset);
                }
            }
            return found.ToArray();
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The load runs at once and the request is finished before it is returned, whereas
            // Unity's request loads in the background and may complete on a later frame.
            ResourceRequest r = new ResourceRequest();
            r.asset = Load(path, type);
            r.Finish();
            return r;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Here the only effect is emptying the cache, and the operation finishes at once, so a
            // later Load builds a new object even for an asset still in use, where Unity keeps a
            // referenced asset loaded.
            cache.Clear();
            AsyncOperation op = new AsyncOperation();
            op.Finish();
            return op;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (KeyValuePair<string, Object> p in new List<KeyValuePair<string, Object>>(cache))
                if (p.Value == assetToUnload) cache.Remove(p.Key);
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset() : this(new byte[0]) { }
        public TextAsset(string text) : this(System.Text.Encoding.UTF8.GetBytes(text)) { }
        internal TextAsset(byte[] data) { this.data = data; }

        public string text { get { return new System.IO.StreamReader(new System.IO.MemoryStream(data), true).ReadToEnd(); } }
        public byte[] bytes { get { return data; } }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
    }
}
