/*
 * Reads asset path records from the shared ResBinder.m_mapData table, looked up by lower-case
 * asset name.
 */
using System.Collections.Generic;

/// <summary>
/// 资源绑定管理
/// </summary>
public static class ResBinderManage
{
    public class ResConfig
    {
        public ResConfig(string name, string path, string extension)
        {
            this.assetName = name;
            this.assetPath = path;
            this.assetExtension = extension;
            // Computed once from the path given to the constructor; a later change to assetPath
            // does not update it.
            this.isCommon = path.Contains("/_common/");
        }

        public string assetName
        {
            get;
            set;
        }

        public string assetPath
        {
            get;
            set;
        }

        public string assetExtension
        {
            get;
            set;
        }

        public bool isCommon
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 获取资源映射表
    /// </summary>
    /// <returns></returns>
    public static Dictionary<string, ResConfig> GetResMap()
    {
        return ResBinder.m_mapData;
    }

    public static string GetResBinderManage(string assetName)
    {
        // Keys are matched in lower case, so a key stored with capitals never matches. A missing
        // name returns null.
        assetName = assetName.ToLower();
        if (GetResMap().ContainsKey(assetName))
            return GetResMap()[assetName].assetPath;
        return null;
    }
}
