/*
 * Unity component that holds the logged-in player's profile: ids, name, levels, icon, signature,
 * language, token and pay flag. Callers read and change these through getters and setters. On
 * Awake it registers itself as the static instance and subscribes to the "fetch_player_info"
 * event, whose JSON payload NetLoadInfo copies into the fields. The token and pay flag come only
 * from their setters, and SetIcon raises IconUpdateEvent when the icon actually changes.
 */
using UnityEngine;

public class BaseUserInfo : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last of these components to wake replaces any earlier one.
    /// </summary>
    protected static BaseUserInfo instance_ = null;

    /*  可开放给外部调用的属性 */
    protected string gpId_;
    protected string name_;
    protected int level_;
    protected int vipLevel_;
    protected string icon_;
    protected string sign_;
    protected string lang_;


	protected string token_;
    protected bool isPay_;

    /// <summary>
    /// 更新图像事件
    /// </summary>
    public SystemDelegate.StringDelegate IconUpdateEvent;

    private void Awake()
    {
        instance_ = this;
        Init();
    }

    /// <summary>
    /// The base version writes only the gpId and name to the file; subclasses can override it to
    /// save more.
    /// </summary>
    public virtual void Save(string filePath)
    {
        JsonValue json = JsonValue.Object();
        json.Add("gpId", gpId_);
        json.Add("name", name_);
        BJUtility.WriteJsonToFile(json, filePath);
    }

    private void Init()
    {
        EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", NetLoadInfo);
    }

    /// <summary>
    /// Every key is read with no fallback, and token_ and isPay_ keep whatever their setters last
    /// stored.
    /// </summary>
    protected virtual void NetLoadInfo(JsonValue userJson)
    {
        gpId_ = userJson.Get("gpId").GetString();
        name_ = userJson.Get("name").GetString();
        level_ = userJson.Get("level").GetInt();
        vipLevel_ = userJson.Get("vipLevel").GetInt();
        icon_ = userJson.Get("icon").GetString();
        sign_ = userJson.Get("sign").GetString();
        lang_ = userJson.Get("lang").GetString();
        BJDebug.LogCG("Login GPid is " + gpId_);
    }

    /*  以下是开放给外部的方法  */
    public string GetGpId()
    {
        return gpId_;
    }

    public void SetGpId(string gpid)
    {
        gpId_ = gpid;
    }

    public string GetName()
    {
        return name_;
    }

    public int GetLevel()
    {
        return level_;
    }

    public int GetVipLevel()
    {
        return vipLevel_;
    }

    public string GetIcon()
    {
        return icon_;
    }

    public string GetLang()
    {
        return lang_;
    }


    public string GetToken()
    {
        return token_;
    }

    public void SetIcon(string str)
    {
        // Equals is called on str, so str must not be null. Passing the current icon again raises
        // no event, while any change from a null icon does.
        if (!str.Equals(icon_))
        {
            icon_ = str;
            if (null != IconUpdateEvent)
            {
                IconUpdateEvent(icon_);
            }
        }
    }

    public string GetSign()
    {
        return sign_;
    }

    public void SetSign(string val)
    {
        sign_ = val;
    }

    public bool IsPay()
    {
        return isPay_;
    }

    public void SetIsPay(bool isPay)
    {
        isPay_ = isPay;
    }

    public void SetToken(string token)
    {
        token_ = token;
    }

    public void SetName(string name)
    {
        name_ = name;
    }
}
