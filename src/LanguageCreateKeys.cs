/*
 * Serializable role creation text keys with sparse values 1, 6, 9 and 10.
 */
using UnityEngine;
using System;

/// <summary>
/// 创建模块的多语言key
/// </summary>
[Serializable]
public enum LanguageCreateKeys
{
		create_null_key = 1,

		create_randomname = 6,

		create_nickname = 9,
    
		create_create_role = 10,
}
