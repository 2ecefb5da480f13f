/*
 * Holds build and runtime settings as a ScriptableObject asset, exposed through a lazily loaded
 * static Instance. Instance loads the asset named PlatformMetaData from a Resources folder on
 * first use. If none exists, it creates an unsaved in-memory copy with the field defaults below.
 * InitVersion keeps an installed version code in a writable ver file: the first run stores the
 * asset's value, and later runs read it back and override versionCode. Other classes read the
 * third-party SDK and server-selection flags to choose their login flows.
 */
using System;
using System.IO;
using UnityEngine;

public class PlatformMetaData : ScriptableObject
{
    public const string PLATFORM_METADATA_NAME = "PlatformMetaData";
    public const string ASSET_EXTENSION = ".asset";

    private static PlatformMetaData instance;

    [SerializeField]
    public bool isDebugMode = true;
    
    [SerializeField]
    public bool isBagDebugEnable = false;

    [SerializeField]
    public bool isSimpleChinese = false;

    [SerializeField]
    public PlatformType platformType;

    [SerializeField]
    public Store store;

    [SerializeField]
    public Int32 configVersion = 1;
    
    [SerializeField]
    public String version = "1.2.0";

    [SerializeField]
    public Int32 versionCode = 10;

    [SerializeField]
    public SystemLanguage language = SystemLanguage.Chinese;

    [SerializeField]
    public bool isResBinder = false;

    [SerializeField]
    public bool isNeedUpdateRes = true;

    [SerializeField]
    public bool isUseAssetBundle = false;

    [SerializeField]
    public bool isEncryptAB = false;

    [SerializeField]
    public bool isUseRef = true;

    [SerializeField]
    public bool isErrorTip = false;

    public bool GetConfigFromCDN = false;

    public bool isEnableLog = true;

    public String slbHost = "lobby.example";

    public int slbPort = 10716;

    public BJPlatformBuildStep buildStep;

    [SerializeField]
    public bool IsThirdSdk = false;

    [SerializeField]
    public bool SelectServer = false;

    public PlatformMetaData()
    {
    }

    public static PlatformMetaData Instance
    {
        get
        {
            // The null test uses Unity's overloaded equality, so a destroyed asset is reloaded as
            // well.
            if (instance == null)
            {
                instance = Resources.Load(PLATFORM_METADATA_NAME) as PlatformMetaData;

                if (instance == null)
                {
                    // This fallback keeps callers working without the asset, but every setting
                    // then takes its default, for example IsThirdSdk false and versionCode 10.
                    instance = CreateInstance<PlatformMetaData>();
                }
            }

            return instance;
        }
    }

    public void InitVersion()
    {
        if (instance == null)
        {
            instance = Resources.Load(PLATFORM_METADATA_NAME) as PlatformMetaData;
        }

        String verPath = BJUtility.GetWritablePath("ver.json");
        JsonValue verJson = JsonValue.Object();

        // Only the first run writes the file, and its value then wins over later asset changes.
        // For example, a stored 10 stays 10 even after the asset is set to 11.
        if (!File.Exists(verPath))
        {
            verJson.Add("versionCode", versionCode);

            BJUtility.WriteJsonToFile(verJson, "ver");
        }
        else
        {
            JsonValue json = BJUtility.ReadJsonFromFile("ver");

            int v = json.Get("versionCode").GetInt();

            versionCode = v;

            BJDebug.LogCR("PlatformMetaData versionCode: " + versionCode);
        }
    }

    public bool IsErrorTip()
    {
        // Error tips are shown only in debug mode, and the flag itself is read from the shared
        // Instance.
        if (isDebugMode == false)
        {
            return false;
        }

        return PlatformMetaData.Instance.isErrorTip;
    }

    public bool IsThirdSdkLogin()
    {
        // Returns the same flag as IsThirdSdk; there is no separate login setting.
        return IsThirdSdk;
    }
}
