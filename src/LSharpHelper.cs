using UnityEngine;

/// <summary>
/// Reaches the controller (a plain game class) that a GameObject's BaseBehavior holds, and binds
/// new ones.
/// </summary>
public static class LSharpHelper
{
    /// <summary>
    /// The controller of go; one of class T is made when go has none and names none.
    /// </summary>
    public static T GetLSharp<T>(this GameObject go)
    {
        BaseBehavior beh = go.GetComponent<BaseBehavior>();
        if (beh == null)
        {
            beh = go.AddComponent<LSharpBehavior>();
        }
        if (beh.controllerInst_ == null && string.IsNullOrEmpty(beh.objName))
        {
            beh.objName = typeof(T).FullName;
        }
        return (T)beh.GetController();
    }

    public static T GetControllerObj<T>(this GameObject go)
    {
        return BaseBehavior.GetControllerObj<T>(go);
    }

    /// <summary>
    /// Puts a T on go (or takes the one there, unless it holds another class's controller) and
    /// binds a className controller to it; recordUI makes go's children reachable by name.
    /// </summary>
    public static T AddLSharp<T>(this GameObject go, string className, bool recordUI = true) where T : BaseBehavior
    {
        T beh = go.GetComponent<T>();
        if (beh == null || (beh.controllerInst_ != null && beh.objName != className))
        {
            beh = go.AddComponent<T>();
        }
        beh.isRecordUI = recordUI;
        beh.objName = className;
        BaseBehavior.CreateByBaseBeh(beh, className);
        return beh;
    }

    /// <summary>
    /// As AddLSharp, with a behaviour of type U and a controller of class T, which is returned.
    /// </summary>
    public static T AddLSharp<T, U>(GameObject go, bool recordUI = true) where U : BaseBehavior
    {
        return (T)AddLSharp<U>(go, typeof(T).FullName, recordUI).controllerInst_;
    }
}
