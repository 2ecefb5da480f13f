/*
 * Indexes the serialized shader array by shader name in Awake, so Find returns a shader by exact
 * name, or null.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Shader数组容器
/// </summary>

public class ShaderContainer : MonoBehaviour
{
    public Shader[] shaderList;

    Dictionary<string, Shader> mShaderMap = new Dictionary<string, Shader>();

    void Awake()
    {
        foreach (var s in shaderList)
        {
            // If two shaders share a name, the later one replaces the earlier.
            mShaderMap[s.name] = s;
        }
    }

    public Shader Find(string shaderName)
    {
        if (mShaderMap.ContainsKey(shaderName))
        {
            return mShaderMap[shaderName];
        }
        return null;
    }
}
