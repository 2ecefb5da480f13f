/*
 * Serializable key enum holding just collectformat, value 0, the default.
 */
using System;

// 改版
[Serializable]
public enum LanguageKey
{
	collectformat = 0
}
