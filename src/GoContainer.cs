/*
 * GetPrefab returns the first array object whose name matches, ignoring case, or null.
 */
using UnityEngine;
/// <summary>
/// GameObject数组容器
/// </summary>

public class GoContainer : MonoBehaviour
{
    public GameObject[] gos;

	//----------------------------
	// 根据名称返回GameObject
	//----------------------------
	public GameObject GetPrefab(string name)
	{
		foreach (var go in gos)
		{
			if (name.ToLower() == go.name.ToLower())
				return go;
		}
		return null;
	}
}
