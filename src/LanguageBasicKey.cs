/*
 * Serializable basic text keys with sparse fixed values, grouped by range: 1 to 5 for dialog
 * buttons and basic words, 100 to 124 for login and account screens, 150 to 155 for loading and
 * sync progress.
 */
using UnityEngine;
using System;

/// <summary>
/// The language enum value is string key in basic_UI_common.xml
/// </summary>
[Serializable]
public enum LanguageBasicKey
{
	/// <summary>
	/// null_key is 1, so default(LanguageBasicKey), which is 0, names no member.
	/// </summary>
	null_key = 1,

    dialog_button_close = 2,

    dialog_button_enter = 3,

	/// <summary>
	/// 返回
	///    返回 return
	///    箭头
	/// </summary>
	basic_return = 4,

	basic_money = 5,

	/// <summary>
	/// request_success_save sits alone at 63, outside the grouped ranges.
	/// </summary>
	request_success_save = 63,

    dialog_button_login = 100,

    dialog_button_start_game = 101,

    dialog_label_input_email = 102,

    dialog_label_input_password = 103,

    dialog_input_email_notify = 104,

    dialog_input_password_notify = 105,

    dialog_label_input_repassword = 106,

    dialog_input_repassword_notify = 107,

    dialog_select_server_last_login_label = 108,

    dialog_select_server = 109,

    dialog_server_select = 110,

    dialog_button_account_switch = 111,

    enter_game_start_btn = 112,

    dialog_button_register = 113,

    dialog_login_account = 114,

    dialog_login_password = 115,

    /// <summary>
    /// Values 116 to 118 are not declared.
    /// </summary>
    player_level_label = 119,

    game_nametitle = 120,

    dialog_button_contact_service = 121,

    dialog_button_quick_login = 122,

    dialog_button_three_login = 123,

    dialog_button_normal_login = 124,

	unzip_ab_intro = 150,

	sync_res_config = 151,

	load_common_ab_res = 152,

    sync_bundle_progress = 153,

    sync_config_progress = 154,

    load_config_progress = 155
}
