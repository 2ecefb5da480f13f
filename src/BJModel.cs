/*
 * Holds an inspector-filled array of BJModelPair entries, which starts with one slot.
 */
using UnityEngine;

/// <summary>
/// 用于创建LSharp对象的Model元素，友情提示，该类名不能修改，因为箭头是画死的
/// </summary>
public class BJModel : MonoBehaviour
{
    public BJModelPair[] models = new BJModelPair[1];
}
