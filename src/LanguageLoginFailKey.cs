/*
 * Serializable sign-up and login failure text keys: 1 to 9 in sequence, then 21 to 28.
 */
using UnityEngine;
using System;

/// <summary>
/// 注册出错
/// </summary>
[Serializable]
public enum LanguageLoginFailKey
{
    sign_up_fail_1 = 1,

    sign_up_fail_2 = 2,

    sign_up_fail_3 = 3,

    sign_up_fail_4 = 4,

    sign_up_fail_5 = 5,

    sign_up_fail_6 = 6,

    sign_up_fail_7 = 7,

    /// <summary>
    /// Value is 8 even though the name carries 14; the next one is 9 despite 16.
    /// </summary>
    dialog_sign_up_fail_14_notify = 8,

    dialog_sign_up_fail_16_notify = 9,

    dialog_server_maintain = 21,

    dialog_password_different = 22,

    dialog_please_login = 23,

    dialog_server_full = 24,

    account_is_ban = 25,

    dialog_account_binding_success_notify = 26,

    dialog_login_id_had_existed_notify = 27,

    retry_login = 28
}
