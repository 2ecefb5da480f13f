using System;
using System.Collections.Generic;

/// <summary>
/// The text table of the current language: config "GameConfigLanguage" + suffix, rows of
/// {key, value}. The suffix is the language the session saved, else the settings' language
/// (its first two letters, e.g. English gives "En"); it is also the language sent to the server.
/// </summary>
public class LanguageManager
{
    private const string LANGUAGE_CONFIG = "GameConfigLanguage";
    private const string NAME_CONFIG = "GameConfigLanguageName";

    private static LanguageManager instance_ = null;

    public string languageSuffix_ = string.Empty;
    private string font_ = string.Empty;
    private Dictionary<string, string> texts_ = new Dictionary<string, string>();
    private List<string> keys_ = new List<string>();

    public static LanguageManager GetInstance()
    {
        if (instance_ == null)
        {
            instance_ = new LanguageManager();
        }
        return instance_;
    }

    public void FetchLanguage()
    {
        string lang = SessionManager.GetInstance() != null ? SessionManager.GetInstance().GetLang() : null;
        if (string.IsNullOrEmpty(lang))
        {
            lang = PlatformMetaData.Instance.language.ToString().Substring(0, 2);
        }
        languageSuffix_ = lang;
    }

    /// <summary>
    /// Reloads the table of the current suffix; keys are matched in lower case.
    /// </summary>
    public void Init()
    {
        texts_.Clear();
        keys_.Clear();
        JsonValue rows = BJUtility.LoadJsonConfig(LANGUAGE_CONFIG + languageSuffix_).Get("root");
        for (int i = 0; i < rows.GetLength(); i++)
        {
            string key = rows.Get(i).Get("key").GetString().ToLower();
            if (!texts_.ContainsKey(key))
            {
                keys_.Add(key);
            }
            texts_[key] = rows.Get(i).Get("value").GetString();
        }
    }

    public string GetLanguage()
    {
        return languageSuffix_;
    }

    public string GetLanguageSuffix()
    {
        return languageSuffix_;
    }

    /// <summary>
    /// The text of key; the key itself when the table lacks it.
    /// </summary>
    public string GetText(string key)
    {
        if (key == null)
        {
            return string.Empty;
        }
        string text;
        return texts_.TryGetValue(key.ToLower(), out text) ? text : key;
    }

    /// <summary>
    /// The texts whose keys start with head, in table order.
    /// </summary>
    public List<string> GetTextListByHead(string head)
    {
        List<string> list = new List<string>();
        foreach (string key in keys_)
        {
            if (key.StartsWith(head))
            {
                list.Add(texts_[key]);
            }
        }
        return list;
    }

    /// <summary>
    /// A random "name" row of the name table of the current language.
    /// </summary>
    public string GetRandomName()
    {
        JsonValue rows = BJUtility.LoadJsonConfig(NAME_CONFIG + languageSuffix_).Get("root");
        if (rows.GetLength() == 0)
        {
            return string.Empty;
        }
        return rows.Get(new Random().Next(rows.GetLength())).Get("name").GetString();
    }

    /// <summary>
    /// Remembers the language whose font labels use; no font is drawn here.
    /// </summary>
    public void SetFont(string language)
    {
        font_ = language;
    }
}
