/*
 * Decides whether packed data needs updating by comparing the MD5 stored under "zipMd5" in
 * Data/ZipMd5 with the one in the ZipData resource. IsUpdate keeps a differing value in Md5.
 * SaveSysCfg writes Md5 back to the file, so it should follow an IsUpdate call that returned true.
 */
using UnityEngine;

public class ZipConfig
{
    public static string Md5
    {
        get;
        set;
    }

    const string FILE_NAME_URL = "DataConfig.ini";

    const string ZIP_MD5_KEY = "zipMd5";

    public static bool IsUpdate()
    {
        JsonValue sysConfigValue = BJUtility.ReadJsonFromFile("Data/ZipMd5");
        // If the file is missing, oldMd5 stays empty, so any non-empty packed value counts as an
        // update.
        string oldMd5 = string.Empty;
        if (sysConfigValue != null)
        {
            oldMd5 = sysConfigValue.Get(ZIP_MD5_KEY).GetString();
        }
        BJDebug.LogCR("old md5 is " + oldMd5);
        string newMd5 = GetPackMd5();
        BJDebug.LogCR("new md5 is " + newMd5);
        if (newMd5.Equals(oldMd5))
        {
            return false;
        }
        Md5 = newMd5;
        return true;
    }

    public static void SaveSysCfg()
    {
        BJDebug.LogCR("save sys config ");
        JsonValue sysConfigValue = BJUtility.ReadJsonFromFile("Data/ZipMd5");
        if (sysConfigValue == null)
        {
            sysConfigValue = new JsonValue();
        }

        // The file is reread so that other keys already stored in it are written back alongside
        // the new MD5.
        sysConfigValue.Add(ZIP_MD5_KEY, Md5);
        BJUtility.WriteJsonToFile(sysConfigValue, "Data/ZipMd5");
    }

    public static void SaveStreamingCfg(string md5)
    {
        BJDebug.Log("new md5 is " + md5);
    }
    static string GetPackMd5()
    {
        // Requires a TextAsset named ZipData in Resources. Text that does not parse to JSON yields
        // an empty string.
        TextAsset textAsset = Resources.Load("ZipData") as TextAsset;
        string configStr = textAsset.text;

        JsonValue jValue = JsonUtility.ToObject(configStr);
        if (jValue == null)
        {
            return string.Empty;
        }

        return jValue.Get(ZIP_MD5_KEY).GetString();
    }

}
