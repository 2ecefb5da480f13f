/*
 * Serializable data describing a resource build. versionConfig holds version numbers and upgrade
 * settings. Each assetbundleConfig holds a bundle's name, path, hash, size and dependency names.
 * ResConfig holds the list of bundle entries plus a name-keyed map built from that list on first
 * use. Cloning is shallow per object: entries copy their fields, but arrays and nested objects
 * stay shared.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections.Generic;

// 资源配置
[Serializable]
public class versionConfig : ShadowCloneableObject
{
    public string	platform;
    public string	version;
    public int		resVersionNumber;
    public int		luaVersionNumber;
    public int		csvVersionNumber;
    public string	upgradeUrl;
	public bool     isForceUpgrade;
}

// AssetBundle配置
[Serializable]
public class assetbundleConfig : baseConfig
{
    public bool isCommon;
    public string[] dependencyList;
    public string[] assetNames;
    public string hashValue;
    public string[] directDependencies;
    public bool isGo;
    public long size;
    //bundleName : bundlePath|path;格式
    public assetbundleConfig(string name, string bn, bool isc, string[] ddl, string hv, string[] assetNames, string[] dd, bool isGo, long size)
        : base(name, bn)
    {
        isCommon = isc;
        // Dependency paths are reduced to bare names, so "ui/common.ab" is stored as "common".
        // That matches how bundles are looked up by name elsewhere.
        this.dependencyList = new string[ddl.Length];
        for (int i = 0; i < ddl.Length; i++)
        {
            this.dependencyList[i] = Path.GetFileNameWithoutExtension(ddl[i]);
        }

        this.hashValue = hv;
        // The asset name array is stored as given, not copied.
        this.assetNames = assetNames;
        this.directDependencies = new string[dd.Length];
        for (int i = 0; i < dd.Length; i++)
        {
            this.directDependencies[i] = Path.GetFileNameWithoutExtension(dd[i]);
        }
        this.isGo = isGo;
        this.size = size;
    }

    /// <summary>
    /// The hash string is parsed again on every read.
    /// </summary>
    public Hash128 Hash
    {
        get
        {
            return Hash128.Parse(hashValue);
        }
    }

}

[Serializable]
public class baseConfig : ShadowCloneableObject
{
    public string bundleName;
    public string path;
    public string crc = string.Empty;

    /// <summary>
    /// The first argument becomes the bundle name and the second the path; crc starts as an empty
    /// string.
    /// </summary>
    public baseConfig(string ln, string p)
    {
        this.bundleName = ln;
        this.path = p;
    }
}

// ResConfig内容记录
[Serializable]
public class ResConfig : ScriptableObject, ICloneable
{
    public versionConfig versionConfig;
    public List<assetbundleConfig> assetBundleConfigs = new List<assetbundleConfig>();

    private Dictionary<string, assetbundleConfig> assetBundleConfigMap;

    #region 拷贝ResConfig对象
    public object Clone()
    {
        ResConfig rc = CreateInstance<ResConfig>();

        // The clone shares the same versionConfig object with the source.
        rc.versionConfig = this.versionConfig;
        foreach (assetbundleConfig abc in assetBundleConfigs)
        {
            // Each entry is copied member by member, so its arrays are still shared with the
            // source entry.
            rc.assetBundleConfigs.Add((assetbundleConfig)abc.Clone());
        }

        return rc;
    }

    public void CopyFrom(ResConfig rc)
    {
        this.versionConfig = rc.versionConfig;
        // The list itself is shared, not copied. An already built map is kept as it is.
        this.assetBundleConfigs = rc.assetBundleConfigs;
    }

    #endregion
    /// <summary>
    /// 获取assetbundle配置的映射
    /// </summary>
    /// <returns></returns>
    public Dictionary<string, assetbundleConfig> GetConfigMap()
    {
        // The map is built once and then reused. Entries added to the list later do not appear in
        // it.
        if (this.assetBundleConfigMap == null)
        {
            this.assetBundleConfigMap = new Dictionary<string, assetbundleConfig>();
            foreach (assetbundleConfig abc in this.assetBundleConfigs)
            {
                string name = abc.bundleName;
                // With duplicate bundle names, the last entry wins here, while
                // GetAssetBundleConfig returns the first.
                this.assetBundleConfigMap[name] = abc;
            }
        }
        return this.assetBundleConfigMap;
    }

    public static assetbundleConfig GetAssetBundleConfig(string bundleName, ResConfig rc)
    {
        assetbundleConfig abc = null;
        // This does a linear search over the list instead of using the cached map.
        abc = rc.assetBundleConfigs.Find(a =>
        {
            return a.bundleName == bundleName;
        });
        return abc;
    }
}
public class ShadowCloneableObject : ICloneable
{
    public object Clone()
    {
        // MemberwiseClone copies fields one level deep: reference fields point to the same objects
        // in both copies.
        return this.MemberwiseClone();
    }
}
