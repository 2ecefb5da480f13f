/*
 * Runs each configuration class named in LSharpConfigLst: the Initialize coroutine creates every
 * non-empty entry through RefEnv with no constructor arguments and then calls its Start method.
 */
using UnityEngine;
using System.Collections;

public class ConfigManager : MonoBehaviour
{
    public string[] LSharpConfigLst;

    ConfigManager instance_ = null;

    public ConfigManager Instance
    {
        get { return instance_; }
    }
	void Awake()
    {
        instance_ = this; 
    }

    public IEnumerator Initialize(string configName)
    {
        for (int i = 0; i < LSharpConfigLst.Length; i++)
        {
            if (LSharpConfigLst[i] == null || LSharpConfigLst[i].Equals(string.Empty))
            {
                continue;
            }

            // Waiting on each nested coroutine runs the configs one at a time in array order.
            yield return StartCoroutine(LoadConfig(LSharpConfigLst[i]));
        }
    }

    IEnumerator LoadConfig(string configName)
    {
        object obj = RefEnv.Instance.Create(configName, null, null);
        RefEnv.Instance.Call(obj, configName, "Start", null, null);
        
        yield return null;
    }

}
