using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Files and paths. Saved files (UserData, AppData, ver) are "name.json" under the writable
/// folder. A game config is "Config/name.json": the downloaded copy under the writable folder wins
/// over the copy bundled under the assets folder.
/// </summary>
public static class BJUtility
{
    private const string CONFIG_FOLDER = "Config/";
    private const string JSON_EXTENSION = ".json";

    public static string GetWritablePath(string fileName)
    {
        return Application.persistentDataPath + "/" + fileName;
    }

    public static string GetWritableWWWPath(string fileName)
    {
        return "file://" + GetWritablePath(fileName);
    }

    public static string GetStreamingAssetPath(string fileName)
    {
        return Application.streamingAssetsPath + "/" + fileName;
    }

    public static string GetStreamingWWWAssetPath(string fileName)
    {
        string path = GetStreamingAssetPath(fileName);
        return path.Contains("://") ? path : "file://" + path;
    }

    /// <summary>
    /// The bundle folder of this platform, ending in '/'.
    /// </summary>
    public static string GetPlatformFolder()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.Android: return "Android/";
            case RuntimePlatform.IPhonePlayer: return "iOS/";
            default: return "Windows/";
        }
    }

    private static string ExternalConfigPath(string name)
    {
        return GetWritablePath(CONFIG_FOLDER + name + JSON_EXTENSION);
    }

    private static string AssetsConfigPath(string name)
    {
        return Application.dataPath + "/" + CONFIG_FOLDER + name + JSON_EXTENSION;
    }

    private static JsonValue ReadJson(string path)
    {
        return File.Exists(path) ? JsonUtility.ToObject(File.ReadAllText(path)) : null;
    }

    private static void WriteBytes(string path, byte[] bytes)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, bytes);
    }

    /// <summary>
    /// The downloaded copy, else the bundled one; a null value when neither exists.
    /// </summary>
    public static JsonValue LoadJsonConfig(string name)
    {
        JsonValue json = LoadExternalJsonConfig(name);
        if (json == null)
        {
            json = LoadAssetsJsonConfig(name);
        }
        return json ?? JsonValue.Null();
    }

    public static JsonValue LoadExternalJsonConfig(string name)
    {
        return ReadJson(ExternalConfigPath(name));
    }

    public static JsonValue LoadAssetsJsonConfig(string name)
    {
        return ReadJson(AssetsConfigPath(name));
    }

    public static void SaveJsonConfig(string name, JsonValue json)
    {
        WriteBytes(ExternalConfigPath(name), Encoding.UTF8.GetBytes(JsonUtility.ToString(json)));
    }

    public static void SaveByteConfig(string name, byte[] bytes)
    {
        WriteBytes(ExternalConfigPath(name), bytes);
    }

    public static void RemoveConfig(string name)
    {
        File.Delete(ExternalConfigPath(name));
    }

    /// <summary>
    /// Removes every downloaded config, so the bundled copies are read until the next sync.
    /// </summary>
    public static void RemoveConfigs()
    {
        string folder = GetWritablePath(CONFIG_FOLDER);
        if (Directory.Exists(folder))
        {
            Directory.Delete(folder, true);
        }
    }

    public static bool IsConfigTestContains(string name)
    {
        return File.Exists(ExternalConfigPath(name));
    }

    /// <summary>
    /// MD5 (lower-case hex) of the downloaded copy; empty when there is none.
    /// </summary>
    public static string GetExternalConfigMD5(string name)
    {
        return FileMD5(ExternalConfigPath(name));
    }

    public static string GetAssetsConfigMD5(string name)
    {
        return FileMD5(AssetsConfigPath(name));
    }

    private static string FileMD5(string path)
    {
        return File.Exists(path) ? Md5Sum.Hex(MD5.HashData(File.ReadAllBytes(path))) : string.Empty;
    }

    /// <summary>
    /// Reads "name.json" under the writable folder; null when the file does not exist.
    /// </summary>
    public static JsonValue ReadJsonFromFile(string name)
    {
        return ReadJson(GetWritablePath(name + JSON_EXTENSION));
    }

    public static void WriteJsonToFile(JsonValue json, string name)
    {
        WriteBytes(GetWritablePath(name + JSON_EXTENSION), Encoding.UTF8.GetBytes(JsonUtility.ToString(json)));
    }

    public static void WriteBytesToFile(byte[] bytes, string fileName)
    {
        WriteBytes(GetWritablePath(fileName), bytes);
    }

    public static AssetBundle LoadABFromMemory(byte[] bytes)
    {
        return AssetBundle.LoadFromMemory(bytes);
    }

    public static string EncodeBase64(string text)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
    }

    public static string DecodeBase64(string text)
    {
        return Encoding.UTF8.GetString(Convert.FromBase64String(text));
    }

    /// <summary>
    /// Escapes backslashes and quotes so the text can sit inside a quoted string.
    /// </summary>
    public static string EscapeSpecialString(string text)
    {
        return text.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("'", "\\'");
    }

    /// <summary>
    /// Now as a Windows file time (100 ns ticks since 1601, UTC).
    /// </summary>
    public static long GetStandardFileTime()
    {
        return DateTime.UtcNow.ToFileTimeUtc();
    }

    /// <summary>
    /// Destroys every child of go: at once (immediate), else at the end of the frame. detach
    /// takes them off go first, so go counts no children from then on.
    /// </summary>
    public static void PurgeChildren(GameObject go, bool immediate = true, bool detach = false)
    {
        if (go == null)
        {
            return;
        }
        List<Transform> children = new List<Transform>();
        foreach (Transform child in go.transform)
        {
            children.Add(child);
        }
        foreach (Transform child in children)
        {
            if (detach)
            {
                child.parent = null;
            }
            if (immediate)
            {
                GameObject.DestroyImmediate(child.gameObject);
            }
            else
            {
                GameObject.Destroy(child.gameObject);
            }
        }
    }

    public static void ClearChild(GameObject go)
    {
        PurgeChildren(go, false, true);
    }
}
