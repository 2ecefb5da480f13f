/*
 * Helpers for gathering resource files from disk and loading them from asset bundles.
 * RecursionCollectDir walks the folders under a root and keeps those whose path contains one of
 * resPaths. LoadFileInDir adds each non-meta file name in a folder to candidateList, which
 * GetCandidates returns. LoadFileByName loads a prefab or png by name into objList, and the split
 * helpers lowercase what they return.
 */
using System;
using System.Collections.Generic;

using System.IO;
using UnityEngine;

public class LoadContainerWhenTest
{
    private bool isDone;

    private string resRootPath = "Assets/Resources/Res";

    /// <summary>
    /// Backslash-form path fragments matched by plain substring, so a matching folder and every
    /// folder beneath it are kept.
    /// </summary>
    string[] resPaths = new string[] { "\\_common\\","\\character\\" };
    System.Collections.Generic.List<string> dirList = new System.Collections.Generic.List<string>();
    System.Collections.Generic.List<UnityEngine.Object> objList = new System.Collections.Generic.List<UnityEngine.Object>();

    System.Collections.Generic.List<string> candidateList = new System.Collections.Generic.List<string>();

    public System.Collections.Generic.List<string> GetCandidates()
    {
        return candidateList;
    }

    public bool IsDone()
    {
        return isDone;
    }

    /// <summary>
    /// 加载共用资源文件夹
    /// </summary>
    public void DoLoadCommonRes()
    {
        if (isDone)
        {
            return;
        }
    }

    /// <summary>
    /// 递归文件夹
    /// </summary>
    /// <param name="rootDir"></param>
    private void RecursionCollectDir(string rootDir)
    {
        // Each subfolder is searched whether or not it matched, so matches are found at any depth.
        string[] files = Directory.GetDirectories(rootDir);
        for (int i = 0; i < files.Length; i++)
        {
            bool matched = false;
            for (int j = 0; j < resPaths.Length; j++)
            {
                if (files[i].Contains(resPaths[j]))
                {
                    matched = true;
                    break;
                }
            }

            if (matched)
            {
                dirList.Add(files[i]);
            }

            RecursionCollectDir(files[i]);
        }

        return;
    }

    private void LoadFileInDir(string dirName)
    {
        string[] files = Directory.GetFiles(dirName);
        for(int i = 0; i < files.Length; ++i)
        {
            // Keeps the part after the last backslash, lowercased; a path with no backslash gives
            // an empty string.
            string fileFullName = GetLastName(files[i], '\\');          
            // *.meta文件跳过
            string extensionName = GetLastName(fileFullName, '.');
            // A file name without a dot gets an empty extension and is still added.
            if (extensionName == "meta")
            {
                continue;
            }

            candidateList.Add(fileFullName);
        }
    }

    public void LoadFileByName(string fileName)
    {
        // "Hero.prefab" gives the name "hero" and the extension "prefab"; other extensions are
        // ignored.
        string name = GetFirstName(fileName, '.');
        string extensionName = GetLastName(fileName, '.');
        if (extensionName == "prefab")
        {
            // The loader is given the extension with its dot restored.
            GameObject prefab = AssetBundleLoad.Instance.LoadObject<GameObject>(name, "." + extensionName);
            objList.Add(prefab);
        }
        else if (extensionName == "png")
        {
            Texture tex = AssetBundleLoad.Instance.LoadObject<Texture>(name, "." + extensionName);
            objList.Add(tex);
        }
    }

    private string GetFirstName(string assetBundleName, char splitStr)
    {
        string[] pathSplit = assetBundleName.Split(splitStr);
        // Fewer than two parts means the separator is absent, so an empty string is returned.
        if(pathSplit.Length < 2)
        {
            return string.Empty;
        }

        return pathSplit[0].ToLower();
    }

    private string GetLastName(string assetBundleName, char splitStr)
    {
        string[] pathSplit = assetBundleName.Split(splitStr);
        if (pathSplit.Length < 2)
        {
            // Same empty result when the separator is missing.
            return string.Empty;
        }

        return pathSplit[pathSplit.Length - 1].ToLower();
    }

    private string GetAbsolutePath(string RP)
    {
        string path = string.Empty;
        if (!string.IsNullOrEmpty(RP))
        {
            // Removes "Assets" from the data path, appends the relative path, then switches to
            // forward slashes; Replace removes every "Assets" in the path, not only the last
            // folder.
            path = UnityEngine.Application.dataPath.Replace("Assets", string.Empty) + RP;
            path = path.Replace("\\", "/");
        }
        return path;
    }
}
