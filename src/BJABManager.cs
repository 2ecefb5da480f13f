/*
 * Caches loaded asset bundles in one map and resolves every name through the local resource
 * config; a name with no config entry is never loaded. Both the synchronous and the coroutine
 * loads fetch the config's dependency list first, in list order, then the bundle itself. Both skip
 * bundles already cached and store only bundles that actually loaded. Unloading removes the map
 * entry and then unloads the bundle, optionally following the same dependency list.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Loads asset bundles (with their dependencies, as the local resource config lists them) and
/// keeps them by key: the bundle name, lower case, without extension.
/// </summary>
public class BJABManager : MonoBehaviour
{
    public class AssetBundleRef
    {
        public assetbundleConfig config;
        public AssetBundle bundle;
    }

    private static BJABManager instance_ = null;

    private Dictionary<string, AssetBundleRef> refs_ = new Dictionary<string, AssetBundleRef>();

    void Awake()
    {
        // The most recent Awake sets the instance; GetInstance returns null until one has run.
        instance_ = this;
    }

    public static BJABManager GetInstance()
    {
        return instance_;
    }

    private static string Key(string name)
    {
        // Example: "UI/Main.AB" gives "main", so names that differ only in folder, case or
        // extension share one cache entry.
        return Path.GetFileNameWithoutExtension(name).ToLower();
    }

    private assetbundleConfig FindConfig(string name)
    {
        // Linear scan where the first config whose key matches wins; both sides go through Key, so
        // "a" matches "A.ab".
        foreach (assetbundleConfig config in ioo.resourceManager.LocalResConfig.assetBundleConfigs)
        {
            if (Key(config.bundleName) == Key(name))
            {
                return config;
            }
        }
        return null;
    }

    public string[] GetDependencyNames(string name)
    {
        assetbundleConfig config = FindConfig(name);
        // Null here means either no config or a config without a list; callers then load just the
        // bundle.
        return config == null ? null : config.dependencyList;
    }

    public AssetBundle GetCachedAssetBundle(string name)
    {
        AssetBundleRef abRef;
        return refs_.TryGetValue(Key(name), out abRef) ? abRef.bundle : null;
    }

    public List<AssetBundleRef> GetABRefList()
    {
        // Returns a copy, so callers can unload (and remove map entries) while iterating it.
        return new List<AssetBundleRef>(refs_.Values);
    }

    /// <summary>
    /// Loads the dependencies, then the bundle, from the local bundle folder (else from the bytes
    /// of a Resources text asset), as BJABLoadASync does; null when it is nowhere.
    /// </summary>
    public AssetBundle GetAssetBundleIncludeDependencySyncByName(string name, bool isEncrypt)
    {
        string[] dependencies = GetDependencyNames(name);
        if (dependencies != null)
        {
            foreach (string dependency in dependencies)
            {
                // Each dependency's result is discarded; only the named bundle is returned.
                LoadSync(dependency);
            }
        }
        return LoadSync(name);
    }

    private AssetBundle LoadSync(string name)
    {
        AssetBundle ab = GetCachedAssetBundle(name);
        assetbundleConfig config = FindConfig(name);
        // A cached bundle is returned even if its config is gone; an uncached name without a
        // config gives null.
        if (ab != null || config == null)
        {
            return ab;
        }
        string path = ResourceManager.GetAssetBundleUrl(DataSource.Local, config.path);
        if (File.Exists(path))
        {
            ab = AssetBundle.LoadFromFile(path);
        }
        else
        {
            // A loader is built here only for its mapping from config path to Resources path.
            TextAsset asset = Resources.Load<TextAsset>(new BJABLoadASync(this).GetLocalResourcePath(config.path));
            ab = asset == null ? null : AssetBundle.LoadFromMemory(asset.bytes);
        }
        if (ab != null)
        {
            refs_[Key(name)] = new AssetBundleRef { config = config, bundle = ab };
        }
        return ab;
    }

    public IEnumerator GetAssetBundleIncludeDependencyASyncByName(string name, bool isEncrypt)
    {
        string[] dependencies = GetDependencyNames(name);
        if (dependencies != null)
        {
            foreach (string dependency in dependencies)
            {
                // Each dependency coroutine finishes before the next one starts, and the bundle
                // loads last.
                yield return StartCoroutine(GetAssetBundleASyncByName(dependency, isEncrypt));
            }
        }
        yield return StartCoroutine(GetAssetBundleASyncByName(name, isEncrypt));
    }

    /// <summary>
    /// Loads one bundle over frames through BJABLoadASync, unless it is cached or unknown.
    /// </summary>
    public IEnumerator GetAssetBundleASyncByName(string name, bool isEncrypt)
    {
        assetbundleConfig config = FindConfig(name);
        if (GetCachedAssetBundle(name) != null || config == null)
        {
            yield break;
        }
        BJABLoadASync loader = new BJABLoadASync(this, isEncrypt);
        loader.LoadAssetbundle(config.path);
        // Polls the loader once a frame until it reports finished.
        while (!loader.IsFinish())
        {
            yield return null;
        }
        // A failed load caches nothing, as in the synchronous load.
        if (loader.GetResultBundle() != null)
        {
            refs_[Key(name)] = new AssetBundleRef { config = config, bundle = loader.GetResultBundle() };
        }
    }

    public void UnloadByKey(string key, bool unloadAllLoadedObjects)
    {
        AssetBundleRef abRef;
        if (refs_.TryGetValue(Key(key), out abRef))
        {
            // The entry is removed before Unload, so the map never holds an unloaded bundle.
            refs_.Remove(Key(key));
            abRef.bundle.Unload(unloadAllLoadedObjects);
        }
    }

    public void UnloadByAssetName(string name, bool unloadAllLoadedObjects, bool includeDependencies)
    {
        UnloadByKey(name, unloadAllLoadedObjects);
        // The named bundle is unloaded first; any name not in the cache is skipped.
        string[] dependencies = includeDependencies ? GetDependencyNames(name) : null;
        if (dependencies != null)
        {
            foreach (string dependency in dependencies)
            {
                UnloadByKey(dependency, unloadAllLoadedObjects);
            }
        }
    }

    /// <summary>
    /// Unloads every bundle that is not common.
    /// </summary>
    public void UnloadCacheWithoutCommon()
    {
        foreach (AssetBundleRef abRef in GetABRefList())
        {
            if (!abRef.config.isCommon)
            {
                // Passing bundleName works because UnloadByKey normalises it; loaded objects are
                // kept (false).
                UnloadByKey(abRef.config.bundleName, false);
            }
        }
    }
}
