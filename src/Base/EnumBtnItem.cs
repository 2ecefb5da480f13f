/*
 * Immutable pair of a language key and a click callback, both set once in the constructor and
 * exposed read-only.
 */
using UnityEngine;

namespace Base
{
    public class EnumBtnItem
    {
        #region Constructors

        public EnumBtnItem(string key, EventDelegate.Callback onClick)
        {
            LanguageKey = key;
            OnItemClick = onClick;
        }

        #endregion Constructors

        #region Properties

        public string LanguageKey { get; private set; }

        public EventDelegate.Callback OnItemClick { get; private set; }

        #endregion Properties
    }
}
