/*
 * Static helpers that turn enum, int or string keys into localized text from LanguageManager,
 * optionally formatted with string.Format, and that bulk-fill label pairs. Enum and int keys are
 * converted with ToString and routed to the string overloads, which log an error for a null or
 * empty key and then lower-case the key before lookup.
 */
using System;

public static class LanguageTool {
    /// <summary>
    /// Uses each pair's raw key string without lower-casing and without CheckNull, skipping only
    /// pairs whose label is null.
    /// </summary>
    public static void Fit(LanguageTextPair[] languagePair) {
        foreach (LanguageTextPair pair in languagePair) {
            if (pair.label != null) {
                pair.label.text = LanguageManager.GetInstance().GetText(pair.GetKeyStr());
            }
        }
    }
	
	public static string GetText2(int basicKey) {
		return GetText(basicKey.ToString());
	}

	public static string GetText2(Enum basicKey) {
		return GetText(basicKey.ToString());
	}


    /// <summary>
    ///根据配置表键值KEYname得当对应VALUE值
    /// </summary>
    /// <param name="basicKey">键值</param>
    /// <returns></returns>
    public static string GetText(this Enum basicKey) {
		return GetText(basicKey.ToString());
	}

    /// <summary>
    ///根据配置表键值KEYname得当对应VALUE值  
    /// </summary>
    /// <param name="basicKey">键值</param>
    /// <returns></returns>
    public static string GetText(string basicKey)
    {
        // A missing key is logged, but execution still continues to the lookup.
        if (CheckNull(basicKey))
        {
            BJDebug.LogError("Missing LanguageKey:" + basicKey);
        }
        return LanguageManager.GetInstance().GetText(basicKey.ToLower());
	}

    /// <summary>
    ///根据配置表键值KEYname得当对应VALUE值，再在VALUE根据参数将{}中的数替换
    /// </summary>
    /// <param name="basicKey">键值</param>
    /// <param name="args">参数</param>
    /// <returns></returns>
    public static string GetText(this Enum basicKey, params object[] args) { 
        return GetText(basicKey.ToString(), args);
    }
	
    /// <summary>
    ///根据配置表键值KEYname得当对应VALUE值，再在VALUE根据参数将{}中的数替换  
    /// </summary>
    /// <param name="basicKey">键值</param>
    /// <param name="args">参数</param>
    /// <returns></returns>
    public static string GetText(string basicKey, params object[] args) {
        if (CheckNull(basicKey))
        {
            BJDebug.LogError("Missing LanguageKey:" + basicKey);
        }
		// Placeholders such as {0} in the looked-up text are replaced by args in order; e.g. text
		// "Lv {0}" with args 5 gives "Lv 5".
		return string.Format(LanguageManager.GetInstance().GetText(basicKey.ToLower()), args);
    }

    private static bool CheckNull(string basicKey) {
        return String.IsNullOrEmpty(basicKey);
    }
	
}
