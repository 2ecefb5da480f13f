/*
 * Tracks which config files exist and their checksums, merging a downloaded external list with the
 * bundled asset list, and syncs them against a server manifest. GetDownloadList compares the
 * manifest with the map and records new checksums. DownLoadConfigFile fetches each listed file
 * with retries and sets an error flag. FinishSyncConfigs saves the map and rebuilds the config
 * managers named in LSharpConfigLst.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class ConfigFileManager : LSharpBehavior
{

	#region member
	public const string CONFIG_NET_JSON_ROOT = "configs";
	private const int DOWNLOAD_CONFIG_RETRY_COUNT = 3;
	public const string CONFIG_FILE_NAME = "GameConfigConfigFile";
	public const string CONFIG_JSON_ROOT = "root";
	public const string CONFIG_FILE_EXPAND_NAME = ".json";
	/// <summary>
	/// Order matters in CheckLanguage: the longer name is tested first, since it contains the
	/// shorter one.
	/// </summary>
	private string[] LANGUAGE_CONFIG_NAMES = {"GameConfigLanguageName","GameConfigLanguage"};

	public string[] LSharpConfigLst;
	
	/// <summary>
	/// Exposed only through isLoginOut; nothing here reads it otherwise.
	/// </summary>
	private bool mIsLoginOut = false;
	/// <summary>
	/// Base URL taken from the last manifest passed to GetDownloadList; file downloads depend on it
	/// being set first.
	/// </summary>
	private string mDownloadUrl = null;
	private bool mIsError = false;

	public static int svc;

	private Dictionary<string, ConfigFileItem> configFileItems_ = new Dictionary<string, ConfigFileItem>();

	#endregion
	#region C#
	private bool isManagerInit_ = false;
	
	/// <summary>
	/// A repeat call clears GameModuleManager before rebuilding. One manager is created per frame,
	/// in LSharpConfigLst order.
	/// </summary>
	public IEnumerator Initialize() {
		
		if(isManagerInit_) {
			GameModuleManager.GetInstance().Clear();
		}
		
		isManagerInit_ = true;
		
		if(LSharpConfigLst != null) {
			foreach(string configStr in LSharpConfigLst) {
				LoadConfigManager(configStr);
				yield return 1;
			}
		}
	}
	
	private void LoadConfigManager(string configName) {
        BJDebug.LogCR("build " + configName);
        
		// Builds the named type through RefEnv, passing this manager as its single constructor
		// argument.
		object managerSObj = RefEnv.Instance.Create(configName, new Type[1]{typeof(LSharpBehavior)}, new object[1]{this});
	}
	#endregion

	//single instance
	private static ConfigFileManager instance_ = null;
	public void Awake() {
		// A second instance is only logged; it still replaces the stored instance.
		if(instance_) {
			BJDebug.LogError("Constructor twice!!!");
		}

		instance_ = this;
	}

	public static ConfigFileManager GetInstance () {
		return instance_;
	}

	#region about configFile
	public bool isLoginOut{
		get{
			return mIsLoginOut;
		}
		set{
			mIsLoginOut = value;
		}
	}

	public void ManagerClear() {
		configFileItems_.Clear();
	}
	
	/// <summary>
	/// External entries are loaded first. A bundled entry is skipped when any external id starts
	/// with its id, so an external "GameConfigItem_en" hides a bundled "GameConfigItem".
	/// </summary>
	public bool ManagerInit() {
		ManagerClear();
		List<string> externalNameLst = new List<string>();

		//load external config file
		JsonValue jsonObj = BJUtility.LoadExternalJsonConfig(CONFIG_FILE_NAME);
		if (!JsonUtility.IsNull(jsonObj)) {
			JsonValue jsonData = jsonObj.Get(CONFIG_JSON_ROOT);
			for (int i = 0; i < jsonData.GetLength(); i ++) {
				ConfigFileItem configFile = new ConfigFileItem();
				configFile.Init(jsonData.Get (i));
				configFileItems_[configFile.GetConfigId()] = configFile;
				externalNameLst.Add(configFile.configId_);//save external config name
			}
		}

		//load local config file
		JsonValue localJsonObj = BJUtility.LoadAssetsJsonConfig (CONFIG_FILE_NAME);
		if (!JsonUtility.IsNull(localJsonObj)) {
			JsonValue jsonData = localJsonObj.Get(CONFIG_JSON_ROOT);
			for (int i = 0; i < jsonData.GetLength(); i ++) {
				ConfigFileItem configFile = new ConfigFileItem();
				configFile.Init(jsonData.Get (i));
				//remove when local config is more new
				if(externalNameLst.FindAll(delegate(string name){
					return name.StartsWith(configFile.GetConfigId());
                }).Count > 0) {
					continue;
				}
				configFileItems_[configFile.GetConfigId()] = configFile;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Prefers the checksum of the external file and falls back to the bundled asset when that is
	/// empty, then logs the elapsed seconds.
	/// </summary>
	public void UpdateConfigMD5() {
		TimeSpan start_time = new TimeSpan(System.DateTime.Now.Ticks);
		foreach (KeyValuePair<string, ConfigFileItem> item in configFileItems_) {
			ConfigFileItem curItem = item.Value;
			curItem.configMD5_ = BJUtility.GetExternalConfigMD5(item.Key);
			if (string.IsNullOrEmpty(curItem.configMD5_)) {
				curItem.configMD5_ = BJUtility.GetAssetsConfigMD5(item.Key);
			}
		}
		TimeSpan f_time = new TimeSpan(System.DateTime.Now.Ticks).Subtract(start_time).Duration();
		string timestr = f_time.TotalSeconds.ToString();
		BJDebug.Log("[MD5 Check]: " + timestr);
	}

    /// <summary>
    /// Returns the first language config name found inside id, or null. "GameConfigLanguageName_x"
    /// matches the first entry, while "GameConfigLanguage_x" matches only the second.
    /// </summary>
    private string CheckLanguage (string id)
    {
        foreach(string s in LANGUAGE_CONFIG_NAMES)
        {
            if (id.IndexOf(s) != -1)
            {
                return s;
            }
        }
        return null;
    }
	
	public void Save() {
		JsonValue jsonData = new JsonValue();
		JsonValue jArr = JsonValue.Array();
		foreach (KeyValuePair<string, ConfigFileItem> item in configFileItems_) {
			jArr.Add(item.Value.ToJsonValue());
		}
		jsonData.Add(CONFIG_JSON_ROOT, jArr);
		BJUtility.SaveJsonConfig(CONFIG_FILE_NAME, jsonData);
	}
	#endregion
	
	#region operation of config file
	private void ClearError () {
		mIsError = false;
	}
	
	/// <summary>
	/// The map is updated with the manifest checksum when a file is listed, before any download
	/// runs, so a later Save records it even if the download failed.
	/// </summary>
	public List<string> GetDownloadList (JsonValue jsonValue) {
		mDownloadUrl = jsonValue.Get("downloadUrl").GetString();
		JsonValue configValues = jsonValue.Get(CONFIG_NET_JSON_ROOT);
		List<string> downloadLst = new List<string>();
		string configIdStr = string.Empty;
		string configMD5Str = string.Empty;
        string configLanguage = string.Empty;
		for (int i = 0, iMax = configValues.GetLength(); i < iMax; i++) {
			configIdStr = configValues.Get(i).Get("configId").GetString ();
			configMD5Str = configValues.Get(i). Get("configMD5").GetString ();

            configLanguage = CheckLanguage(configIdStr);
            // Language configs are kept only for the current language: the id must contain the
            // matched name followed by the language suffix.
            if (!string.IsNullOrEmpty(configLanguage) && !configIdStr.Contains(configLanguage + LanguageManager.GetInstance().GetLanguageSuffix()))
                continue;

				if (!configFileItems_.ContainsKey(configIdStr)) {
					downloadLst.Add(configIdStr);
					configFileItems_[configIdStr] = new ConfigFileItem(configIdStr, configMD5Str);
				} else {
					if (!configFileItems_[configIdStr].configMD5_.Equals(configMD5Str)) {
						downloadLst.Add(configIdStr);
						configFileItems_[configIdStr] = new ConfigFileItem(configIdStr, configMD5Str);
					}
				}
		}
		return downloadLst;
	}
	
	/// <summary>
	/// Saves before reinitializing, so the rebuilt managers start from the persisted list.
	/// </summary>
	public IEnumerator FinishSyncConfigs () {
		Save();
		yield return StartCoroutine(Initialize());
	}
	
	/// <summary>
	/// The error flag is cleared on entry, so IsError reflects only the latest call.
	/// </summary>
	public IEnumerator DownLoadConfigFile (string configFileName) {
		ClearError();
		
		string downPath = mDownloadUrl + configFileName + CONFIG_FILE_EXPAND_NAME;
		bool isSuccess = false;
		string fileMD5 = string.Empty;
		if (configFileItems_.ContainsKey(configFileName)) {
			fileMD5 = configFileItems_[configFileName].configMD5_;
		}
		string localFileMD5 = BJUtility.GetExternalConfigMD5(configFileName);
		// An external file whose checksum already matches the expected one counts as success
		// without a request.
		if (!string.IsNullOrEmpty(localFileMD5) && localFileMD5 == fileMD5) {
			BJDebug.LogCG("[ConfigFileManager]: Http download file " + downPath + " has been download");
			isSuccess = true;
		} else {
			int count = 0;
			// Up to three attempts. A request error or a failed save moves on to the next attempt;
			// the first saved response ends the loop.
			for (; count < DOWNLOAD_CONFIG_RETRY_COUNT; count++) {
				BJDebug.LogCG("[ConfigFileManager]: Http download file " + downPath);
				WWW myWWW = new WWW(downPath);
				yield return myWWW;
				if (myWWW.error != null) {
					BJDebug.LogCG("myWWW" + myWWW.error);
				} else {
					try {
						BJUtility.SaveByteConfig(configFileName, myWWW.bytes);
					} catch (Exception e) {
						BJDebug.LogCG(e.ToString());
						continue;
					}
					isSuccess = true;
					break;
				}
			}
		}
		if (isSuccess == false) {
			mIsError = true;
		}
	}
	
	public bool IsError () {
		return mIsError;
	}
	
	/// <summary>
	/// Loads the map lazily when it is empty. A language name listed by IsConfigTestContains goes
	/// first, then every id starting with startName; with no match, startName alone is returned.
	/// </summary>
	public List<string> GetFiles(string startName) {
		if (configFileItems_.Count == 0) {
			ManagerInit ();
		}
		List<string> configNameLst = new List<string>();
		if (startName.Contains("Language") && BJUtility.IsConfigTestContains(startName)) {
			configNameLst.Add(startName);
		} 
		foreach (ConfigFileItem configFile in configFileItems_.Values) {
			if (configFile.configId_.StartsWith(startName) && !configNameLst.Contains(configFile.configId_)) {
				configNameLst.Add(configFile.configId_);
			}
		}
		if (configNameLst.Count == 0) {
			configNameLst.Add(startName);
		}
		return configNameLst;
	}
	#endregion
}
