using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// The place of the hot-update layer: creates and calls the game's classes (the Base modules) by
/// name through reflection. A name is a full type name ("Base.ConfirmDlg") or a short one, tried
/// in namespace Base first, then Basic.
/// </summary>
public class RefEnv
{
    private const BindingFlags ANY = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy | BindingFlags.DoNotWrapExceptions;

    public static readonly RefEnv Instance = new RefEnv();

    private Dictionary<string, Type> types_ = null;

    /// <summary>
    /// Indexes the module classes by name; in a coroutine, done after one frame.
    /// </summary>
    public IEnumerator LoadAllModule()
    {
        LoadTypes();
        yield return null;
    }

    private void LoadTypes()
    {
        types_ = new Dictionary<string, Type>();
        foreach (Type type in typeof(RefEnv).Assembly.GetTypes())
        {
            types_[type.FullName] = type;
        }
    }

    private Type FindType(string cls)
    {
        if (types_ == null)
        {
            LoadTypes();
        }
        Type type;
        if (types_.TryGetValue("Base." + cls, out type) || types_.TryGetValue("Basic." + cls, out type) || types_.TryGetValue(cls, out type))
        {
            return type;
        }
        BJDebug.LogError("RefEnv: no class " + cls);
        return null;
    }

    private static MethodInfo FindMethod(Type type, string method, BindingFlags flags, Type[] types, object[] parameters)
    {
        if (types != null)
        {
            return type.GetMethod(method, flags | ANY, null, types, null);
        }
        int count = parameters == null ? 0 : parameters.Length;
        foreach (MethodInfo info in type.GetMethods(flags | ANY))
        {
            if (info.Name == method && info.GetParameters().Length == count)
            {
                return info;
            }
        }
        return null;
    }

    /// <summary>
    /// A new cls through the constructor taking types (none when null); null for an unknown class.
    /// </summary>
    public object Create(string cls, Type[] types, object[] parameters)
    {
        Type type = FindType(cls);
        if (type == null)
        {
            return null;
        }
        ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | ANY, null, types ?? Type.EmptyTypes, null);
        if (ctor == null)
        {
            BJDebug.LogError("RefEnv: no such constructor of " + cls);
            return null;
        }
        return ctor.Invoke(ANY, null, parameters, null);
    }

    /// <summary>
    /// Calls an instance method of inst (found on its own class); a missing method is only logged.
    /// </summary>
    public object Call(object inst, string cls, string method, Type[] types, object[] parameters)
    {
        MethodInfo info = FindMethod(inst.GetType(), method, BindingFlags.Instance, types, parameters);
        if (info == null)
        {
            BJDebug.Log("RefEnv: no method " + cls + "." + method);
            return null;
        }
        return info.Invoke(inst, ANY, null, parameters, null);
    }

    public object CallStatic(string cls, string method, Type[] types = null, object[] parameters = null)
    {
        Type type = FindType(cls);
        MethodInfo info = type == null ? null : FindMethod(type, method, BindingFlags.Static, types, parameters);
        if (info == null)
        {
            BJDebug.LogError("RefEnv: no static method " + cls + "." + method);
            return null;
        }
        return info.Invoke(null, ANY, null, parameters, null);
    }
}
