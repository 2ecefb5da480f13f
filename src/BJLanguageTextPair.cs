/*
 * A LanguageTextPair for a UILabel, whose lookup key defaults to the name of the label's
 * GameObject.
 */
using UnityEngine;

[System.Serializable]
/// <summary>
/// 文字内容释放之后，存放引用的关键字，释放删除
/// </summary>
public class BJLanguageTextPair : LanguageTextPair
{
    public string key;
    /// <summary>
    /// 是否使用枚举提供ID查找
    /// </summary>
    public bool isUseEnum;

    public BJLanguageTextPair()
    {
    }

    public BJLanguageTextPair(UILabel txt)
    {
        label = txt; key = txt.gameObject.name;
    }
    protected override bool CheckNull()
    {
        // A null key, an empty key or the literal text "null" all count as unset.
        return key == null || key == string.Empty || key == "null";
    }
    public override string GetKeyStr()
    {
        return key;
    }
}
