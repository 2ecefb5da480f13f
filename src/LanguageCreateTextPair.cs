/// <summary>
/// Language text pair keyed by a LanguageCreateKeys value, counted as null when the key is
/// create_null_key.
/// </summary>
[System.Serializable]
public class LanguageCreateTextPair:LanguageTextPair
{
    public LanguageCreateKeys basicKey;

    public override string GetKeyStr()
    {
        return basicKey.ToString();
    }

    protected override bool CheckNull()
    {
        return basicKey == LanguageCreateKeys.create_null_key;
    }
}
