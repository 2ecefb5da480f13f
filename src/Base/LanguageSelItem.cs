/*
 * Drives one row of the language selection grid. Refresh shows either the entry's icon sprite or
 * its localized name, never both, and marks the row selected when the entry's val matches the
 * current language suffix. Clicking an unselected row stores and saves the new language in the
 * session, switches the font, sends a heartbeat, reloads the language text and logs out of the
 * current scene.
 */
using System;
using System.Text;
using UnityEngine;

namespace Base
{
    public class LanguageSelItem : LMonoBehaviour
    {
        private UISprite selected;
        private UIButton selBtn;
        private UISprite Icon;
        private UILabel languageName;
        private string languageVal;

        public LanguageSelItem(LSharpBehavior behavior)
            : base(behavior)
        {
            selected = mBehavior.GetSprite("select");
            selBtn = mBehavior.GetBtn("item");
            Icon = mBehavior.GetSprite("icon");
            languageName = mBehavior.GetLabel("languagename_label");
            UIHelper.SetYellowBtnLabel(languageName);
            if (selBtn != null)
            {
                EventDelegate.Add(selBtn.onClick, OnIconBtnClick);
            }
        }

        public void Refresh(int index, JsonValue itemVal)
        {
            gameObject.SetActive(true);
            // Kept for the click handler, which applies this exact string as the new language.
            languageVal = itemVal.Get("val").GetString();

            string icon = itemVal.Get("icon").GetString();
            languageName.text = LanguageManager.GetInstance().GetText(itemVal.Get("name").GetString());

            // A non-empty icon name replaces the text label; an empty or missing one falls back to
            // the localized name.
            if (!string.IsNullOrEmpty(icon))
            {
                Icon.spriteName = icon;
                Icon.gameObject.SetActive(true);
                languageName.gameObject.SetActive(false);
            }
            else
            {
                Icon.gameObject.SetActive(false);
                languageName.gameObject.SetActive(true);
            }

            // The selection mark shows only when languageSuffix_ equals this row's val string
            // exactly.
            selected.gameObject.SetActive(LanguageManager.GetInstance().languageSuffix_.Equals(languageVal));
        }

        private void OnIconBtnClick()
        {

            // Clicking the row that already shows the selection mark does nothing, so the current
            // language is never re-applied.
            if (selected.isActiveAndEnabled)
                return;
            // The session is saved before the font switch and text reload that follow, all using
            // the same languageVal.
            SessionManager.GetInstance().SetLang(languageVal);
            SessionManager.GetInstance().Save();

            LanguageManager.GetInstance().SetFont(languageVal);

            LanguageSelController.Instance.Close();

            NetHeartBeatManager.Instance.SendHeartBeatNow();
            LanguageManager.GetInstance().FetchLanguage();
            LanguageManager.GetInstance().Init();
            HTSceneManager.GetInstance().Logout();
        }
    }
}
