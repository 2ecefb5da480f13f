using UnityEngine;
/// <summary>
/// Object数组容器
/// </summary>

public class ScriptContainer : MonoBehaviour
{
    /// <summary>
    /// Only serialization fills this array; the class adds no lookup over it.
    /// </summary>
    public Object[] scriptList;  
}
