using FL.v1.File;
using SevenUpdate;
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
#if UNITY_EDITOR
using UnityEditor;
#endif

/// <summary>
/// 资源管理器
/// </summary>
public class ResourceManager : MonoBehaviour
{
    private DelegateDefines.VoidVoidDelegate onFinishEnd;
    public string url = string.Empty;
    public const string RES_CONFIG_NAME = "resconfig.bytes";
    public const string LOCAL_RES_CONFIG_NAME = "resconfig/resconfig";

#region Res Config
    private ResConfig mLocalResConfig;
    public ResConfig LocalResConfig
    {
        get
        {
            if (mLocalResConfig == null)
            {
                LoadLocalResConfig();
            }
            return mLocalResConfig;
        }
    }

    private ResErrorCode mErrorCode = ResErrorCode.res_sync_normal;
    private string mDownloadBaseUrl;
    private ResConfig mRemoteResConfig;
    private byte[] mRemoteResConfigBytes;

    public ResConfig RemoteResConfig
    {
        get
        {
            return mRemoteResConfig;
        }
    }
#endregion
#region 路径管理
    public static string LocalResConfigPath()
    {
        return LocalBundleRootPath() + RES_CONFIG_NAME;
    }

    public static string LocalBundleRootPath()
    {
        return LocalDataRootPath() + "AssetBundles/" + BJUtility.GetPlatformFolder();   
    }

    public static string LocalBundleRootWWWPath()
    {
        return BJUtility.GetWritableWWWPath("Data/AssetBundles/" + BJUtility.GetPlatformFolder());
    }

    public static string LocalRelativePath()
    {
        return "Data/AssetBundles/" + BJUtility.GetPlatformFolder();
    }
    public static string GetWritablePath(string fileName)
    {
        string szPath = string.Empty;
        if (Application.platform == RuntimePlatform.Android)
            szPath = Application.persistentDataPath + "/" + fileName; // 因为"jar:file://" + Application.dataPath + "!/assets/"不可写，所以用Application.persistentDataPath
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
            szPath =Application.persistentDataPath + "/" + fileName;
        else
            szPath = Application.streamingAssetsPath + "/" + fileName;
        return szPath;
    }
    public static string LocalDataRootPath()
    {
        return BJUtility.GetWritablePath("Data/");
    }

    public static string LocalLuasRootPath()
    {
        return LocalDataRootPath() + "Luas/";
    }

    public static string LocalCsvsRootPath()
    {
        return LocalDataRootPath() + "Csvs/";
    }
    
    public static string StreamingResConfigPath()
    {
        return StreamingBundleRootPath() + RES_CONFIG_NAME;
    }
    
    public static string StreamingBundleRootPath()
    {
        return StreamingRootPath() + "AssetBundles/" + BJUtility.GetPlatformFolder();
    }

    public static string StreamingRootWWWPath()
    {
        return BJUtility.GetStreamingWWWAssetPath("Data/AssetBundles/" + BJUtility.GetPlatformFolder());
    }
    public static string StreamingRootPath()
    {
        return BJUtility.GetStreamingAssetPath("Data/");
    }

    public static string RemoteDataBaseUrl()
    {
        if (ioo.resourceManager.url.Equals(string.Empty))
        {
            return BJUtility.GetWritableWWWPath("Data/");
        }
        return ioo.resourceManager.url;
    }
		
    public static string RemoteBundleRootUrl()
    {
        return RemoteDataBaseUrl() + "AssetBundles/" + BJUtility.GetPlatformFolder();
    }	

    public static string RemoteResConfigPath()
    {
        return RemoteBundleRootUrl() + RES_CONFIG_NAME; 
    }

    public static string RemoteLuasRootUrl()
    {
        return RemoteDataBaseUrl() + "Luas/";
    }

    public static string RemoteCsvsRootUrl()
    {
        return RemoteDataBaseUrl() + "Csvs/";
    }
#endregion

    public void ClearErrorCode()
    {
        mErrorCode = ResErrorCode.res_sync_normal;
    }

    public bool IsError()
    {
        return mErrorCode != ResErrorCode.res_sync_normal;
    }

    public ResErrorCode GetErrorCode()
    {
        return mErrorCode;
    }

    void OnDestroy()
    {
        BJDebug.Log("~ResourceManager was destroy!");
    }

#region other
    public static string GetAssetBundleUrl(DataSource ds,string subPath)
    {
        string baseUrl = string.Empty;
        baseUrl = LocalBundleRootPath();
        subPath = subPath == null ? string.Empty : subPath;
        return baseUrl + subPath;
    }
#endregion

    /// <summary>
    /// 加载ResConfig文件
    /// </summary>
    public void LoadLocalResConfig()
    {
        byte[] bytes = null;
        TextAsset textAsset = null;
        BJDebug.LogCR("it is " + LocalResConfigPath());
        if (File.Exists(LocalResConfigPath()))
        {
            FileReadWrite frw = FileReadWrite.Instance;
            bytes = frw.ReadAllBytes(LocalResConfigPath());
        }
        else
        {
            string path = LocalRelativePath() + LOCAL_RES_CONFIG_NAME;
            Debug.Log("get from " + path);
            textAsset = Resources.Load<TextAsset>(path);
            if (textAsset != null)
            {
                bytes = textAsset.bytes;
            }
        }
        if (bytes != null)
        { 
            AssetBundle ab = BJUtility.LoadABFromMemory(bytes);
            mLocalResConfig = ab.LoadAsset("resConfig", typeof(ResConfig)) as ResConfig;
            ab.Unload(false);
        }
        if (textAsset != null)
        {
            Resources.UnloadAsset(textAsset);
        }
       
        if (mLocalResConfig == null)
        {
            mLocalResConfig = new ResConfig();
            BJDebug.LogCG("error could not find the res config ");
        }

        //设置Remote ResConfig
        if (mRemoteResConfig == null)
        {
            mRemoteResConfig = mLocalResConfig;
            BJDebug.LogCR("Remote Resconfig is NULL, Set Local To Remote.");
        }
        BJDebug.LogCR("Resconfig contain assetbundle count : " + mLocalResConfig.assetBundleConfigs.Count);
    }

    public IEnumerator CreateFile()
    {
        ResConfig resConfig = LocalResConfig;
        if (resConfig == null)
        {
            Debug.Log("could not find the resconfig ");
            yield break;
        }

        BJDebug.Log("has unzip files!");
        LoadLocalResConfig();

        yield return null;
    }
        

    public List<string> GetUpgradeListAndDeleteUnUsed(out long needUpdateSize)
    {
        needUpdateSize = 0;
        List<string> deleteList = new List<string>();
        List<string> downloadList = new List<string>();
        BJDebug.Log("start to find the upgrade list ");
        string path = LocalBundleRootPath() + "precached/";

        if (!File.Exists(path))
        {
            string rootPath = LocalBundleRootPath();
            string resConfigPath = rootPath + "resconfig/";
            string dynamicPath = rootPath + "dynamic/";
            string precachedPath = rootPath + "precached/";
            Directory.CreateDirectory(precachedPath);
            Directory.CreateDirectory(dynamicPath);
            Directory.CreateDirectory(resConfigPath);
        }
        string[] files = Directory.GetFiles(path, "*.*", SearchOption.TopDirectoryOnly);
        List<string> uniqueFiles = new List<string>();
        foreach (string file in files)
        {
            if (!uniqueFiles.Contains(file))
                uniqueFiles.Add(file);
        }
        List<string> delMaps = new  List<string>(LocalResConfig.GetConfigMap().Keys);
        //查找客户端冗余动态资源 & 服务端更新动态资源
        List<assetbundleConfig> abConfigList = RemoteResConfig.assetBundleConfigs;
        foreach (string item in uniqueFiles)
        {
            if (item.EndsWith(".meta") || item.EndsWith(".manifest"))
                continue;
            string fileName = Path.GetFileNameWithoutExtension(item);
            if (!delMaps.Contains(fileName))
                delMaps.Add(fileName);

            assetbundleConfig remoteABConfig = null;
            RemoteResConfig.GetConfigMap().TryGetValue(fileName, out remoteABConfig);
            if (remoteABConfig == null)
            {
                //在本地存在，但是远程不存在的  需要删除
                deleteList.Add(item.Replace("\\", "/"));
            }
            else
            {
                assetbundleConfig oldAssetConfig;
                LocalResConfig.GetConfigMap().TryGetValue(fileName, out oldAssetConfig);
                if (oldAssetConfig == null || oldAssetConfig.hashValue != remoteABConfig.hashValue)
                {
                    if (oldAssetConfig != null)
                    {
                        BJDebug.LogCR(remoteABConfig.bundleName + " " + oldAssetConfig.bundleName + " old value:" + oldAssetConfig.hashValue + " new value:" + remoteABConfig.hashValue);
                    }
                    //发现服务端更新的包
                    downloadList.Add(remoteABConfig.path);
                    needUpdateSize += remoteABConfig.size;
                }
            }
        }

        //查找服务端增加的动态资源
        foreach (string item in delMaps)
        {
            if (deleteList.Contains(item) || downloadList.Contains(item))
                continue;
            assetbundleConfig remoteABConfig = null;
            RemoteResConfig.GetConfigMap().TryGetValue(item, out remoteABConfig);
            if (remoteABConfig != null && !downloadList.Contains(remoteABConfig.path))
            {
                assetbundleConfig oldAssetConfig;
                LocalResConfig.GetConfigMap().TryGetValue(item, out oldAssetConfig);
                if (oldAssetConfig == null || oldAssetConfig.hashValue != remoteABConfig.hashValue)
                {
                    if (oldAssetConfig != null)
                    {
                        BJDebug.LogCR(remoteABConfig.bundleName + " " + oldAssetConfig.bundleName + " old value:" + oldAssetConfig.hashValue + " new value:" + remoteABConfig.hashValue);
                    }
                    //发现服务端更新的包
                    downloadList.Add(remoteABConfig.path);
                    needUpdateSize += remoteABConfig.size;
                }
            }
        }
        //查找服务端增加的预加载资源
        foreach (var item in RemoteResConfig.assetBundleConfigs)
        {
            assetbundleConfig remoteABConfig = item;
            if (remoteABConfig.path.StartsWith("precached"))
            {
                string name = delMaps.Find(s => { return s == Path.GetFileName(remoteABConfig.bundleName); });
                if (string.IsNullOrEmpty(name))
                {
                    downloadList.Add(remoteABConfig.path);
                    needUpdateSize += remoteABConfig.size;
                }
            }
        }
        //删除需要更新的包
        foreach (var item in deleteList)
        {
            BJDebug.LogCG("delete:" + item);
            BJABManager.GetInstance().UnloadByKey(Path.GetFileNameWithoutExtension(item), true);
            File.Delete(item);
        }
        return downloadList;
    }

    public void SyncResConfig()
    {
        FileReadWrite frw = FileReadWrite.Instance;
        frw.WriteAllBytes(LocalResConfigPath(), mRemoteResConfigBytes);
        LoadLocalResConfig();
    }

    /// <summary>
    /// 设置download url
    /// </summary>
    /// <param name="downloadUrl"></param>
    public void SetDownloadUrl(string downloadUrl)
    {
        this.mDownloadBaseUrl = downloadUrl;
    }

    /// <summary>
    /// Download下来的资源都存放在persistent路径,如果民存在的话则已经经过加载了(增量更新)
    /// 因此只需要重新加载即可.
    /// 需要将资源统一放置在AssetBundles目录下.
    /// </summary>
    /// <returns></returns>
    public IEnumerator DownloadResConfigBundle(UISlider progress)
    {
        LoadLocalResConfig();

        BJDebug.LogCR("get resConfig from " + this.mDownloadBaseUrl + RES_CONFIG_NAME);
        using (WWW www = new WWW(this.mDownloadBaseUrl + RES_CONFIG_NAME))
        {
            while (!www.isDone)
            {
                progress.value = www.progress;
                yield return 1;
            }

            if (www.error != null)
            {
                mErrorCode = ResErrorCode.res_sync_time_out;
                BJDebug.LogCR(www.error);
                yield break;
            }
            mRemoteResConfigBytes = www.bytes;
            AssetBundle ab = BJUtility.LoadABFromMemory(mRemoteResConfigBytes);
            mRemoteResConfig = ab.LoadAsset<ResConfig>("resConfig");
            ab.Unload(false);
            BJDebug.LogCG("Remote Resconfig Download and Load Finish.");
        }
    }

    /// <summary>
    /// 下载资源
    /// </summary>
    /// <param name="downloadName"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    public IEnumerator DownloadBundle(string downloadName, UISlider progress)
    {
        byte[] bytes = null;
        using (WWW www = new WWW(this.mDownloadBaseUrl + downloadName))
        {
            while (!www.isDone)
            {
                progress.value = www.progress;
                yield return 1;
            }

            if (www.error != null)
            {
                mErrorCode = ResErrorCode.res_sync_time_out;
                BJDebug.LogCG("download file:" + downloadName + " fail --" + www.error);
                yield break;
            }
            bytes = www.bytes;

            FileReadWrite frw = FileReadWrite.Instance;
            frw.WriteAllBytes(LocalBundleRootPath() + downloadName, bytes);
            BJDebug.LogCG("down file success:" + downloadName);
        }       
    }
#region update content
    public string BundleName
    {
        get { return BundleName_; }
        set { BundleName_ = value; }
    }

    /// <summary>
    /// 获取内容的AB的资源名称,直接用于加载,卸载
    /// </summary>
    /// <returns></returns>
    public string GetContentBundleName()
    {
        return BundleName;
    }

    string BundleName_;

    void OnDownloadBundleFail(JsonValue json)
    {

    }

    /// <summary>
    /// 指定容器名称中，是否包含对应的unity资源
    /// </summary>
    /// <param name="assetName"></param>
    /// <param name="extension"></param>
    /// <returns></returns>
    public bool ContainsRes(string assetName, string extension = ".prefab")
    {
        if(!PlatformMetaData.Instance.isUseAssetBundle)
        {
            if (PlatformMetaData.Instance.isResBinder)
            {
                return ResBinderManage.GetResMap().ContainsKey(assetName);
            }
            String suffix_name = assetName + extension;
            String new_path = AssetBundleLoad.Instance.ResourcesPath(Application.dataPath + "/Resources/Res/", suffix_name);
            return !string.IsNullOrEmpty(new_path);
        }

        if (LocalResConfig == null)
            return false;
        return LocalResConfig.GetConfigMap().ContainsKey(assetName);
    }
#endregion
}
