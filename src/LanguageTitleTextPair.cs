/*
 * Same as the basic pair but keyed by LanguageTitleKey, with null_key meaning unset.
 */
using System;

[Serializable]
public class LanguageTitleTextPair : LanguageTextPair {
	public LanguageTitleKey basicKey;

	protected override bool CheckNull() {
		return basicKey == LanguageTitleKey.null_key;
	}

	public override string GetKeyStr() {
		return basicKey.ToString();
	}
}
