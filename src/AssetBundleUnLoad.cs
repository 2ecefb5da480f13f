/*
 * Creates a temporary GameObject that, on its first Start, trims the load caches to a given
 * priority, unloads non-common bundles through BJABManager, then after one yield calls
 * Resources.UnloadUnusedAssets and destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AssetBundleUnLoad : MonoBehaviour {

    public BJABPriority priority;

    public static AssetBundleUnLoad Create(BJABPriority priority)
    {
        GameObject obj = new GameObject();
        AssetBundleUnLoad abu = obj.AddComponent<AssetBundleUnLoad>();
        abu.priority = priority;
        return abu;
    }

    void Start()
    {
        // Kept across scene loads so a scene change cannot destroy it before the coroutine
        // finishes.
        GameObject.DontDestroyOnLoad(this.gameObject);
        // AssetBundleLoad.Instance must already exist; its bundle cache drops entries whose
        // priority enum value is above this.priority.
        AssetBundleLoad.Instance.UnloadCachedObjects(this.priority);
        BJABManager.GetInstance().UnloadCacheWithoutCommon();
        this.UnloadUnusedAssets();
    }
        
    public void UnloadUnusedAssets()
    {
        this.StartCoroutine(this.UnloadUnusedAssetsCallback());
    }

    IEnumerator UnloadUnusedAssetsCallback()
    {
        yield return 2;
        Resources.UnloadUnusedAssets();
        GameObject.Destroy(this.gameObject);
    }
}
