/*
 * Tip dialog text keys 0 to 3; null_key is the zero default.
 */
using UnityEngine;

/// <summary>
/// 多语言中提示的key
/// </summary>
public enum LanaguageTipsKey
{
    null_key = 0,

    tips_title = 1,

    tips_btn_confirm = 2,

    tips_btn_canel = 3

}
