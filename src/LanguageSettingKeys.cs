/*
 * Serializable language choices 0 to 2; zh_cn is 0, the default.
 */
using UnityEngine;
using System;

[Serializable]
public enum LanguageSettingKeys
{
	zh_cn = 0,
	tw = 1,
	en = 2
}
