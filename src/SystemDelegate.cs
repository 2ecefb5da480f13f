/*
 * Collects shared delegate signatures for callbacks across the program.
 */
using UnityEngine;
using System.Collections;

public class SystemDelegate
{
    public delegate void IntDelegate(int value);
    public delegate void DoubleIntDelegate(int value, int value2);
    public delegate void BoolDelegate(bool isBool);
    public delegate void StringBoolDelegate(string str, bool isBool);
    public delegate void StringDelegate(string str);
    public delegate void FloatDelegate(float value);
    public delegate void GoDelegate(GameObject go);
    /// <summary>
    /// Shape of socket command success and failure callbacks, which receive the parsed JSON reply.
    /// </summary>
    public delegate void NetDelegate(JsonValue json);
    public delegate void LoadGODelegate(GameObject go);
    public delegate void TexDelegate(Texture2D tex);
    public delegate void DoubleStringDelgate(string s1, string s2);
    /// <summary>
    /// Pairs a login type with a callback to run once login succeeds.
    /// </summary>
    public delegate void LoginDelegate(int loginType, VoidDelegate loginSuccessDel);
    /// <summary>
    /// Returns an enumerator so it can be passed to StartCoroutine.
    /// </summary>
    public delegate IEnumerator CoDelegate();
    public delegate void Vector3Delegate(Vector3 pos);
    public delegate int VoidIntDelegate();
    public delegate bool VoidBoolIntDelegate(int key);
    public delegate void MapNodeItemDelegate(MapNodeItem item);
    public delegate void InitItemDelegate(GameObject itemObj, int realIndex);
    public delegate void VoidDelegate();
    public delegate bool VoidBoolDelegate();
}
