// Stands in for UnityEngine.AssetBundle and its requests. The settings keep bundles off; a bundle read here holds no assets
// that this stand-in can open.
using System;
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            // Any non-null bytes give a bundle here, as any existing file does in LoadFromFile.
            // Unity gives null for data that is not a valid bundle.
            return binary == null ? null : new AssetBundle { name = "" };
        }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            return new AssetBundle { name = Path.GetFileName(path) };
        }

        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) { return new AssetBundleCreateRequest(LoadFromMemory(binary)); }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return new AssetBundleCreateRequest(LoadFromFile(path)); }

        public string[] GetAllAssetNames() { return new string[0]; }
        public Object[] LoadAllAssets() { return new Object[0]; }
        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public Object LoadAsset(string name, Type type) { return null; }
        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return new AssetBundleRequest(LoadAsset<T>(name)); }

        public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundleCreateRequest(AssetBundle bundle) { assetBundle = bundle; Finish(); }
        public AssetBundle assetBundle { get; private set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object asset) { this.asset = asset; Finish(); }
        public Object asset { get; private set; }
    }
}
