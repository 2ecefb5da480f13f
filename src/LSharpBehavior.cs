/*
 * Loads the prefab named tagName, instantiates it under t with unit scale and zero local position,
 * and attaches a controller of className through BaseBehavior.CreateByUpdate.
 */
using UnityEngine;

/// <summary>
/// LSharp类的行为，不建议用LSharp类来挂载，该类只是提供接口来进行引用
/// </summary>
public class LSharpBehavior : BaseUI
{
    public static LSharpBehavior Load(Transform t,string tagName, string className, bool isUpdate)
    {
        GameObject mountObj = GameObject.Instantiate<GameObject>(AssetBundleLoad.Instance.LoadObject<GameObject>(tagName, ".prefab"));
        mountObj.name = tagName;
        mountObj.transform.parent = t;
        mountObj.transform.localScale = Vector3.one;
        mountObj.transform.localPosition = Vector3.zero;
        BaseBehavior.CreateByUpdate(mountObj, className);
        return null;
    }
}
