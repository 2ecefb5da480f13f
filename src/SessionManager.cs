/*
 * Unity singleton for client-side session state: last area, login identity, account type, volumes,
 * chat tips flag, guide and notice progress, online time, a free-form data object and a map of
 * bound login accounts. On Awake it loads these from the "UserData" JSON file. If no file is read,
 * Setup resets them to defaults instead. Save writes the same set back, and ClearSession resets
 * and then saves. The server list from the network, the chosen server, and the first-login, QA and
 * load-server flags live only in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SessionManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; GetInstance returns null before that.
    /// </summary>
    protected static SessionManager instance_ = null;

    protected const string CONFIG_PATH = "UserData";
    private const string JSON_USER_ACCOUNTS = "userAccounts";
    private const string NOTICE_DIC = "notices";
    protected int lastAreaId_;
    protected string loginId_;
    protected string loginName_;
    protected bool isFirstLogin_;
	private int accountType_;
    protected long createTime_;
    protected bool enableChatTips_;
    protected float musicVolume_;
    protected float soundVolume_;
    protected string macAddr_;
    protected string lang_;


    /// <summary>
    /// servers_ indexes by id and linkedServers_ keeps the received order. SetServers fills both,
    /// and ClearServers empties both.
    /// </summary>
    Dictionary<int, AreaServerInfo> servers_ = new Dictionary<int, AreaServerInfo>();
    List<AreaServerInfo> linkedServers_ = new List<AreaServerInfo>();
    protected int configVersion_;


    private AreaServerInfo currentServer_ = null;
    private bool isShouldLoadServer_ = false;
    private bool isForQA_ = false;

    protected int guideId_;
    protected int ShowNoticeId_;
    /// <summary>
    /// Notice text keyed by its flag, saved under "notices".
    /// </summary>
    private Dictionary<int, string> notice_ = new Dictionary<int, string>();
    protected long OnlineTime_;

    /// <summary>
    /// Free-form key/value store saved under "data". Init swaps a JSON null for an empty value so
    /// the AddData and GetData* calls have an object to work on.
    /// </summary>
    protected JsonValue data_;

    /// <summary>
    /// Maps account type to account string. It is saved as an array of {key, value} objects.
    /// </summary>
    private Dictionary<int, string> loginAccounts_ = new Dictionary<int, string>();

    private void Awake()
    {
        instance_ = this;
        Init();
    }

    protected void Init()
    {
        // A null result means no readable file, and every field then takes its Setup default.
        JsonValue json = BJUtility.ReadJsonFromFile(CONFIG_PATH);
        if (null == json)
        {
            Setup();
        }
        else
        {
            lastAreaId_ = json.Get("lastAreaId").GetInt();
            loginId_ = json.Get("loginId").GetString();
            loginName_ = json.Get("loginName").GetString();
            createTime_ = json.Get("createTime").GetLong();
			// Read with an explicit fallback of 0. The volumes fall back to 0.5 when their keys
			// are missing, while Setup gives them 1.
			accountType_ = (int)JsonUtility.GetInt(json, "accountType", 0);
            macAddr_ = json.Get("macAddr").GetString();
            lang_ = json.Get("lang").GetString();
            musicVolume_ = JsonUtility.GetFloat(json, "musicVolume", 0.5f);
            enableChatTips_ = JsonUtility.GetBoolean(json, "enableChatTips", true);
            soundVolume_ = JsonUtility.GetFloat(json, "soundVolume", 0.5f);
            configVersion_ = json.Get("configVersion").GetInt();
            data_ = json.Get("data");
            guideId_ = json.Get("guideId").GetInt();
            ShowNoticeId_ = json.Get("ShowNoticeId").GetInt();
            OnlineTime_ = json.Get("OnlineTime").GetLong();

            JsonValue json_nt = json.Get(NOTICE_DIC);

            // SetNotice clears the map on every call, so only the last stored notice survives the
            // load.
            for (int j = 0; j < json_nt.GetLength(); j++)
            {
                SetNotice(json_nt.Get(j));
            }

            if (data_.IsNull())
            {
                data_ = new JsonValue();
            }

            JsonValue notifyAccount = json.Get(JSON_USER_ACCOUNTS);
            for (int i = 0, n = notifyAccount.GetLength(); i < n; i++)
            {
                // Save writes each pair as {key: account type, value: account}. The two values
                // therefore switch places to match AddLoginAccount's (account, type) order.
                AddLoginAccount(notifyAccount.Get(i).Get("value").GetString(), notifyAccount.Get(i).Get("key").GetInt());
            }

             BJDebug.LogCG("__________loginId_ : " + loginId_ );
        }

    }

    /// <summary>
    /// Resets every saved field plus isFirstLogin_. The servers, current server and the QA and
    /// load-server flags are left alone.
    /// </summary>
    protected void Setup()
    {
        lastAreaId_ = 0;
        loginId_ = string.Empty;
        loginName_ = string.Empty;
        isFirstLogin_ = false;
        enableChatTips_ = true;
		accountType_ = 0;
        createTime_ = 0;
        musicVolume_ = 1;
        soundVolume_ = 1;
        macAddr_ = String.Empty;
        configVersion_ = 0;
        lang_ = string.Empty;
         guideId_ = -100;
        ShowNoticeId_ = -1;
        OnlineTime_ = 0;
        notice_.Clear();
        data_ = new JsonValue();
       loginAccounts_.Clear();

    }

    /// <summary>
    /// Builds a new object holding every field Init reads, so keys not listed here are not kept in
    /// the file.
    /// </summary>
    public void Save()
    {
        JsonValue json = new JsonValue();
        json.Add("lastAreaId", lastAreaId_);
        json.Add("loginId", loginId_);
        json.Add("loginName", loginName_);
        json.Add("macAddr", macAddr_);
        json.Add("accountType", accountType_);
        json.Add("createTime", createTime_);
        json.Add("musicVolume", musicVolume_);
        json.Add("soundVolume", soundVolume_);
        json.Add("data", data_);
        json.Add("configVersion", configVersion_);
        json.Add("lang", lang_);
        json.Add("enableChatTips", enableChatTips_);
        json.Add("guideId", guideId_);
        json.Add("ShowNoticeId", ShowNoticeId_);
        json.Add("OnlineTime", OnlineTime_);

        JsonValue jsonS = JsonValue.Array();
        foreach (KeyValuePair<int, string> key in notice_)
        {
            JsonValue j = JsonValue.Object();
            j.Add("flag", key.Key);
            j.Add("content", key.Value);
            jsonS.Add(j);
        }        
        json.Add(NOTICE_DIC, jsonS);

        JsonValue array = JsonValue.Array();
        foreach (KeyValuePair<int, string> item in loginAccounts_)
        {
            JsonValue obj = JsonValue.Object();
            obj.Add("key", item.Key);
            obj.Add("value", item.Value);
            array.Add(obj);
        }
        json.Add(JSON_USER_ACCOUNTS, array);
        
        BJUtility.WriteJsonToFile(json, CONFIG_PATH);
    }


    public void ClearSession()
    {
        // Writing the defaults to disk means a later Init reads these values instead of finding no
        // file.
        Setup();
        Save();
    }

    public static SessionManager GetInstance()
    {
        return instance_;
    }

    /// <summary>
    /// Needs SetServers to have run first. Returns null when the saved area id is not among the
    /// received servers.
    /// </summary>
    public AreaServerInfo GetLastLoginServer()
    {
        AreaServerInfo server = null;
        servers_.TryGetValue(lastAreaId_, out server);
        return server;
    }

    public AreaServerInfo GetFirstServer()
    {
        if (linkedServers_.Count == 0)
        {
            return null;
        }
        return linkedServers_[0];
    }

    public void ClearServers()
    {
        servers_.Clear();
        linkedServers_.Clear();
    }

    public bool HasServers()
    {
        return servers_.Count > 0;
    }
    public AreaServerInfo GetServer(int key)
    {
        AreaServerInfo server = null;
        servers_.TryGetValue(key, out server);
        return server;
    }
    public void SetServers(JsonValue jsonData)
    {
        // A JSON null keeps the current servers; any other value rebuilds both collections. If ids
        // repeat, servers_ keeps the last entry while linkedServers_ keeps them all.
        if (jsonData.IsNull())
        {
            return;
        }

        ClearServers();
        for (int i = 0; i < jsonData.GetLength(); i++)
        {
            AreaServerInfo serverInfo = new AreaServerInfo();
            serverInfo.Init(jsonData.Get(i));
            linkedServers_.Add(serverInfo);
            servers_[serverInfo.Id] = serverInfo;
        }
    }

    public List<AreaServerInfo> GetServers()
    {
        // Returns the live list, not a copy.
        return linkedServers_;
    }

    public void SetCurrentServer(AreaServerInfo server)
    {
        currentServer_ = server;
    }

    public string GetCurrentServerName()
    {
        if (currentServer_ == null)
        {
            return string.Empty;
        }
        return currentServer_.Name;
    }

    public bool HasCurrentServer()
    {
        return !(null == currentServer_);
    }

    public AreaServerInfo GetCurrentServer()
    {
        return currentServer_;
    }

    public bool GetEnableChatTips()
    {
        return enableChatTips_;
    }

    public int GetCurrentServerId()
    {
        if (currentServer_ == null)
        {
            return 0;
        }
        return currentServer_.Id;
    }

    public void SetNotice(JsonValue json)
    {
        // Clearing first means the map never holds more than one notice.
        notice_.Clear();
        notice_[json.Get("flag").GetInt()] = json.Get("content").GetString();
    }

    public string GetNoticeContent(int noticeId)
    {
        string noticeContent = string.Empty;

        // On a miss TryGetValue sets the out value to null, so an unknown id returns null, not the
        // empty string.
        notice_.TryGetValue(noticeId, out noticeContent);

        return noticeContent;
    }



    public int GetNoticeId()
    {
        if (notice_.Count == 0)
        {
            return -1;
        }
        // With at most one entry, this is the flag of the stored notice, or -1 when there is none.
        return notice_.First().Key;
    }

 
    public string GetLoginId()
    {
        return loginId_;
    }

    public string GetLoginName()
    {
        return loginName_;
    }

    public string GetLang()
    {
        return lang_;
    }

    public bool GetIsFirstLogin()
    {
        return isFirstLogin_;
    }

    public int GetHasShowNoticeId()
    {
        return ShowNoticeId_;
    }

    public long GetOnlineTime()
    {
        return OnlineTime_;
    }

    public long GetCreateTime()
    {
        return createTime_;
    }

    public float GetMusicVolum()
    {
        return musicVolume_;
    }

    public float GetSoundVolume()
    {
        return soundVolume_;
    }

    public int GetGuideEndId()
    {
        return guideId_;
    }

    // -----------  以下是设置属性的方法 ---------

    public void SetLastAreaId(int val)
    {
        lastAreaId_ = val;
    }

    public int GetLastAreaId()
    {
        return lastAreaId_;
    }

    public bool HasLastAreaId()
    {
        // Ids of zero or below mean no area, so the Setup default of 0 counts as none saved.
        return lastAreaId_ > 0;
    }

    public void SetLoginId(string loginId)
    {
        loginId_ = loginId;
    }

    public bool HasLoginId()
    {
        return !String.IsNullOrEmpty(loginId_);
    }

    public void SetLoginName(string loginName)
    {
        loginName_ = loginName;
    }

    public void SetIsFirstLogin(bool isFirstLogin)
    {
        isFirstLogin_ = isFirstLogin;
    }

	public void SetAccountType(int type){
		accountType_ = type;
	}

	public int GetAccountType(){
		return accountType_;
	}

    public void SetCreateTime(long createTime)
    {
        createTime_ = createTime;
    }

    public void SetMusicVolum(float musicVolume)
    {
        musicVolume_ = musicVolume;
    }

    public void SetSoundVolum(float soundVolume)
    {
        soundVolume_ = soundVolume;
    }

    public void SetEnableChatTips(bool enable)
    {
        enableChatTips_ = enable;
    }

    public void SetOnlineTime(long val)
    {
        OnlineTime_ = val;
    }

    public void AddOnlineTime(long val)
    {
        // Kept in memory only until the next Save.
        OnlineTime_ += val;
    }

    public void SetHasShowNotice(int val)
    {
        ShowNoticeId_ = val;
    }

    public void SetMacAddr(string val)
    {
        macAddr_ = val;
    }

    public void SetLang(string val)
    {
        lang_ = val;
    }


    public void SetGuideEndId(int GuideId)
    {
        guideId_ = GuideId;
    }

    public string GetMacAddr()
    {
        // Fetched on first request and cached in the field. It reaches the file only on the next
        // Save.
        if (string.IsNullOrEmpty(macAddr_))
        {
            macAddr_ = PlatformUtility.GetMacAddress();
        }
        return macAddr_;
    }

    public void SetShouldLoadServer(bool val)
    {
        isShouldLoadServer_ = val;
    }

    public bool IsShouldLoadServer()
    {
        return isShouldLoadServer_;
    }

    public bool IsForQA()
    {
        return isForQA_;
    }


    public void SetForQA(bool val)
    {
        isForQA_ = val;
    }

    public int GetConfigVersion()
    {
        return configVersion_;
    }

    public void SetConfigVersion(int configVersion)
    {
        configVersion_ = configVersion;
    }

    public void AddData(String key, int value)
    {
        // Changes data_ in memory; Save is what writes it to the file.
        data_.Add(key, value);
    }
    public void AddData(String key, long value)
    {
        data_.Add(key, value);
    }
    public void AddData(String key, string value)
    {
        data_.Add(key, value);
    }

    public void AddData(String key, JsonValue value)
    {
        data_.Add(key, value);
    }

    public string GetDataStr(String key)
    {
        return data_.Get(key).GetString();
    }

    public long GetDataLong(String key)
    {
        return data_.Get(key).GetLong();
    }

    public int GetDataInt(String key)
    {
        return data_.Get(key).GetInt();
    }

    public JsonValue GetDataJson(String key)
    {
        return data_.Get(key);
    }

    public void SetUserAccount(JsonValue jsonData)
    {
        // An array under "loginAccounts" replaces the whole map; if that value is null, the
        // accounts already held stay. When account types repeat, the later entry wins.
        if (!jsonData.Get("loginAccounts").IsNull())
        {
            loginAccounts_.Clear();
            JsonValue arr = jsonData.Get("loginAccounts");
            for (int i = 0, n = arr.GetLength(); i < n; i++)
            {
                JsonValue cur = arr.Get(i);
                loginAccounts_[cur.Get("accountType").GetInt()] = cur.Get("account").GetString();
            }
        }
    }

    public int GetLoginAccountNumber()
    {
        return loginAccounts_.Count;
    }

    public bool HasLoginAccount(int accountType)
    {
        return loginAccounts_.ContainsKey(accountType);
    }

    public string GetLoginAccount(int accountType)
    {
        string account = String.Empty;
        // As with notices, a missing type returns null rather than the initial empty string.
        loginAccounts_.TryGetValue(accountType, out account);
        return account;
    }

    public void AddLoginAccount(string account, int accountType)
    {
        // Replaces any account already stored for this type.
        loginAccounts_[accountType] = account;
    }
}
