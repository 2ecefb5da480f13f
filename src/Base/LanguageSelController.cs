/*
 * Builds the language selection panel. On construction it registers itself as the shared instance,
 * sets the title text and sizes a grid to the number of entries in the LanguageGroup config value.
 * Each grid row is then filled through OnInitializeLackItem, which hands the row's LanguageSelItem
 * the config entry at the same index.
 */
using System;
using UnityEngine;

namespace Base
{
    public class LanguageSelController:LMonoBehaviour
    {
        private const String GUI_PATH = "LanguageSelectPanel";

        public static LanguageSelController Instance { get; private set; }

        private UIGridEx resGrid;

        private JsonValue languagegroup;

        public LanguageSelController(LSharpBehavior behavior)
            : base(behavior)
        {
            Instance = this;
            mBehavior.GetTextPair("Title").Replace("language_select_title");
            resGrid = mBehavior.GetChildComponent<UIGridEx>("ResGrid");
            // Hooked before Init resizes the grid, so the callback is in place for any row the
            // grid initializes; index is the row's position in languagegroup.
            resGrid.onInitializeItem = OnInitializeLackItem;
            Init();
        }

        public void Init()
        {
            languagegroup = GameConfigValuesManager.Instance.GetValue("LanguageGroup");
            resGrid.Resize(languagegroup.GetLength(), true, false);
        }

        private void OnInitializeLackItem(GameObject obj, int index)
        {
            LanguageSelItem item = LSharpHelper.GetLSharp<LanguageSelItem>(obj);
            item.Refresh(index, languagegroup.Get(index));
        }

        public void Close()
        {
        }


        public override void OnDestroy()
        {
            base.OnDestroy();
            Instance = null;
        }
    }
}
