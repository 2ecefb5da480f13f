/*
 * Serializable dialog and panel title keys; null_key is 0, so an unset field reads as null_key.
 */
using UnityEngine;
using System;

[Serializable]
public enum LanguageTitleKey
{
    null_key = 0,
    
    dialog_game_module_load_title = 1,

    dialog_account_title = 2,

    dialog_account_register_title = 3,

    summon_button_tip = 4,

    eidolon_info_btn_title = 5,

    hero_info_btn_title = 6,

    dialog_account_profile_create_title = 7,

    /// <summary>
    /// Value 8 is not declared, nor are 14 and 16 to 20 below, so values are not contiguous.
    /// </summary>
    dialog_first_pay_title = 9,

    dialog_newbie_task_title = 10,

    basic_panel_friend_title = 11,

    confirm_title = 12,

    /// <summary>
    /// 取消
    /// </summary>
    cancle_title = 13,

    basic_panel_tips_title = 15,

    friend_list_title = 21,

    new_friend_fond_title = 22,

    friend_request_title = 23,

	infoDlg_title = 24,

    dialog_button_login = 25
}
