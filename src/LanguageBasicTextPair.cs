/*
 * Binds a label to a LanguageBasicKey; null_key marks the pair unset, so refreshes skip it.
 */
using System;

[Serializable]
public class LanguageBasicTextPair : LanguageTextPair {
	public LanguageBasicKey basicKey;

	protected override bool CheckNull() {
		return basicKey == LanguageBasicKey.null_key;
	}

	public override string GetKeyStr() {
		return basicKey.ToString();
	}
}
