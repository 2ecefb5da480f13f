/*
 * Serializable account kinds with fixed, sparse values; none is the zero default.
 */
using UnityEngine;
using System;

[Serializable]
public enum AccountType
{
    none = 0,
    normal = 1,
    qq = 10,
    weixin = 15,
    quick = 100,
    ldMobile = 101,
    fbAccountType = 102,
}
