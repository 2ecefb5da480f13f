/*
 * Pairs a Unity object with a System.Type and a BJModelType, and adds typed cast accessors and a
 * field-by-field comparison.
 */
using UnityEngine;
using System;

[Serializable]
/// <summary>
/// 模型与模型类型的键值对
/// </summary>
public class BJModelPair
{
    public UnityEngine.Object obj;
    public System.Type type;
    public BJModelType modelType;

    public BJModelPair() { }

    public BJModelPair Clone()
    {
        // This is a shallow copy: the clone refers to the same obj and the same Type.
        return new BJModelPair() { obj = this.obj, type = this.type, modelType = this.modelType };
    }

    //实现快速转化逻辑
    public UILabel GetLabel()
    {
        // Each accessor below casts obj directly, so it throws InvalidCastException when obj holds
        // a different type.
        return (UILabel)obj;
    }
    public UIInput GetUIInput()
    {
        return (UIInput)obj;
    }
    public UIButton GetUIButton()
    {
        return (UIButton)obj;
    }
    public GameObject GetGameObject()
    {
        return (GameObject)obj;
    }
    public UISprite GetUISprite()
    {
        return (UISprite)obj;
    }

    public bool IsEqual(BJModelPair compare)
    {
        // compare must be non-null, and all three fields must match for the result to be true.
        if (compare.obj != this.obj)
        {
            return false;
        }

        if (compare.type != this.type)
        {
            return false;
        }

        if (compare.modelType != this.modelType)
        {
            return false;
        }

        return true;
    }

}
