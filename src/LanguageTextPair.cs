/*
 * Pairs a UI label with a localization key supplied by subclasses and fills the label with text
 * looked up through LanguageManager. Every Refresh and AddStr overload first asks CheckNull, so a
 * pair whose key is unset leaves its label untouched; Replace, Active and SetNull skip that check.
 */
using System;

[Serializable]
public abstract class LanguageTextPair {
	public UILabel label;

	protected abstract bool CheckNull();
	
	public abstract string GetKeyStr();
	
	public void Refresh() {
		if (!CheckNull()) {
			// Only this overload lower-cases the key; the formatting overloads and AddStr pass
			// GetKeyStr unchanged.
			label.text = LanguageManager.GetInstance().GetText(GetKeyStr().ToLower());
		}
	}
	
	public void Refresh(string arg) {
		if (!CheckNull()) {
			label.text = string.Format(LanguageManager.GetInstance().GetText(GetKeyStr()), arg);
		}
	}
	
	public void AddStr(string arg) {
		if (!CheckNull()) {
			label.text = LanguageManager.GetInstance().GetText(GetKeyStr()) + arg;
		}
	}

	public void Refresh(string[] args) {
		if (!CheckNull()) {
			label.text = string.Format(LanguageManager.GetInstance().GetText(GetKeyStr()), args);
		}
	}

	public void Refresh(string arg1, string arg2)
	{
		if (!CheckNull())
		{
			label.text = string.Format(LanguageManager.GetInstance().GetText(GetKeyStr()), arg1, arg2);
		}
	}
    
    public void Replace(string key) {
        label.text = LanguageManager.GetInstance().GetText(key.ToLower());
    }
    
    public void Active(bool isActive) {
        label.gameObject.SetActive(isActive);
    }
    
    public void SetNull() {
        label.text = string.Empty;
    }
}
