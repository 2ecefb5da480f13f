/*
 * Caches GameObjects loaded from asset bundles under lowercased names, each with a priority.
 * LoadObject and LoadGameObjectAsync fetch a bundle with its dependencies from BJABManager, then
 * Handle registers the loaded prefab. For an ordinary prefab, Handle also registers every UIAtlas
 * and UIFont used by its child sprites and labels, plus any atlases linked to them through the
 * link table. The bundles of registered items and their dependencies, except atlas-like ones, are
 * queued in mReadyToRemoveList. UnloadImmediate unloads the queue either after each load or in one
 * batch when immediate removal is switched off. ClearCache drops entries by priority.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Assetbundle Cache
/// 
/// 会触发assetbundle加载的是resource的prefab ，其他的如ui atlas  ui字体 自动触发
/// </summary>
public class BJABCache
{
	/// <summary>
	/// Loaded whole by SetCommonRes. IsAtlas always treats this name as atlas-like, so it is never
	/// queued for unloading.
	/// </summary>
	private const string COMMON_ATLAS_NAME = "common_atlas";
	/// <summary>
	/// Unloaded at the end of SetCommonRes, after its atlases have been cached.
	/// </summary>
	private const string COMMON_ATLAS_RES = "common_atlas_res";

	/// <summary>
	/// Keys are lowercased object names. Values hold the loaded asset itself, not an instance,
	/// along with the priority that ClearCache compares.
	/// </summary>
	private Dictionary<string, ABPrefabRef> mObjCache = new Dictionary<string, ABPrefabRef>();

	/// <summary>
	/// keyName repeats the dictionary key so that ClearCache can remove collected entries after it
	/// finishes enumerating.
	/// </summary>
	private class ABPrefabRef
	{
		public string keyName;
		public GameObject go;
		public ABPrefabType abType;
		/// <summary>
		/// Every creation shown overwrites this with AssetBundleLoad's current priority.
		/// </summary>
		public BJABPriority priority = BJABPriority.normal;
	}

	/// <summary>
	/// Maps each name in a link's atlasNames to that link. HandleEachSpecial looks it up with the
	/// lowercased key of a newly cached atlas or font.
	/// </summary>
	private Dictionary<string, ABAtlasLink> mAtlasLinkTable = new Dictionary<string, ABAtlasLink>();
	/// <summary>
	/// 得到Prefab 预制体
	/// </summary>
	/// <returns>The prefab.</returns>
	/// <param name="keyName">Key name.</param>
	public GameObject GetPrefab(string keyName)
	{
		// Lowercasing makes lookups ignore case, so "Hero" and "hero" share one entry.
		string key = keyName.ToLower();
		if (this.mObjCache.ContainsKey(key))
		{
			return this.mObjCache[key].go;
		}

		return null;
	}
	/// <summary>
	/// 设置这个prefab的atlas名字
	/// </summary>
	/// <param name="links">图集名字或字体名字与其关联图集的对应表</param>
	public void SetAtlasLink(ABAtlasLink[] links)
	{
		foreach (ABAtlasLink link in links)
		{
			foreach (string atlasName in link.atlasNames)
			{
				// When the same name appears in several links, the last link wins.
				this.mAtlasLinkTable[atlasName] = link;
			}
		}
	}
	/// <summary>
	/// 保证资源跟没加载过一样
	/// </summary>
	/// <param name="name"></param>
	public void RemoveObjInCache(string name)
	{
		// The name must already be lowercased, as AssetBundleLoad.RemoveObjInCache does. Only the
		// cache entry goes, so the next load fetches the bundle again.
		if (this.mObjCache.ContainsKey(name))
		{
			this.mObjCache.Remove(name);
		}
	}

	/// <summary>
	/// 修改所有此去东的优先级
	/// </summary>
	/// <param name="from"></param>
	/// <param name="to"></param>
	public void ChangePriority(BJABPriority from, BJABPriority to)
	{
		// Only field values change and no keys, so editing during enumeration is allowed.
		foreach (ABPrefabRef refs in this.mObjCache.Values)
		{
			if (refs.priority == from)
			{
				refs.priority = to;
			}
		}
	}

	public void ClearNormalCache()
	{
		this.ClearCache(BJABPriority.scene);
	}

	public void ClearSceneCache()
	{
		this.ClearCache(BJABPriority.player);
	}

	/// <summary>
	/// 清理缓存 如果比当前的等级async
	/// </summary>
	/// <param name="priority"></param>
	public void ClearCache(BJABPriority priority)
	{
		// Removals are collected first because removing from a dictionary while enumerating its
		// Values throws.
		List<ABPrefabRef> removeList = new List<ABPrefabRef>();
		foreach (ABPrefabRef refs in this.mObjCache.Values)
		{
			// Entries whose enum value is greater than the argument are dropped, and lower or
			// equal ones stay.
			if (refs.priority > priority)
			{
				BJDebug.LogCR("remove the gameObject " + refs.keyName);
				removeList.Add(refs);
			}
		}

		foreach (ABPrefabRef refs in removeList)
		{
			this.mObjCache.Remove(refs.keyName);
		}
	}

	/// <summary>
	/// 设置唯一对象的 级别
	/// </summary>
	/// <param name="priority"></param>
	/// <param name="name"></param>
	public void SetObjPriority(BJABPriority priority, string name)
	{
		
		// Lowercased to match cache keys. Unknown names are ignored.
		name = name.ToLower();
		if (this.mObjCache.ContainsKey(name))
		{
			this.mObjCache[name].priority = priority;
		}
	}

	/// <summary>
	/// 会触发ello的异步这个IABcreate
	/// 加载assetbundle资源 使用缓存机制 并
	/// 加这个资源的 放入Cache中 不卸载
	/// 不加这个资源但是加这个资源的图集等 卸载 
	/// </summary>
	/// <param name="assetName"></param>
	public IEnumerator LoadGameObjectAsync(string assetName)
	{
		// A cache hit returns at once without touching any bundle.
		GameObject result = this.GetPrefab(assetName);
		if (result != null)
		{
			yield break;
		}

		// Runs on BJABManager's MonoBehaviour and waits until the bundle and its dependencies are
		// loaded.
		yield return BJABManager.GetInstance().StartCoroutine(BJABManager.GetInstance().GetAssetBundleIncludeDependencyASyncByName(assetName, PlatformMetaData.Instance.isEncryptAB));

		// 加载中 可能因为自己调用了 删除了ab存在
		AssetBundle ab = BJABManager.GetInstance().GetCachedAssetBundle(assetName);
		// The bundle may already have been unloaded by another load's UnloadImmediate. In that
		// case nothing is cached.
		if (ab != null)
		{
			AssetBundleRequest abr = ab.LoadAssetAsync<GameObject>(assetName);
			// 不管是什么中间有可能会被卸载 那边会创建 这边无所谓
			while(!abr.isDone)
			{
				// If another load cached the same prefab while this request ran, this one stops
				// and its result is discarded.
				result = this.GetPrefab(assetName);
				if (result != null)
				{
					yield break;
				}

				yield return 0;
			}

			result = this.GetPrefab(assetName);
			if (result != null || ab == null)
			{
				yield break;
			}
			result = (GameObject)abr.asset;
			// Handle caches the prefab and queues bundles. They are unloaded now only when
			// immediate removal is on.
			this.Handle(result);
			if (this.mIsRemoveImmediate)
			{
				this.UnloadImmediate();
			}
		}
	}

	public void UnloadImmediate()
	{
		// Each queued bundle name is unloaded through BJABManager. The set is cleared afterwards,
		// so no name is unloaded twice.
		foreach (string keyName in this.mReadyToRemoveList)
		{
			BJABPriority priority = AssetBundleLoad.Instance.GetPriority();
			BJABManager.GetInstance().UnloadByAssetName(keyName, false, false);
		}
		this.mReadyToRemoveList.Clear();

	}

	/// <summary>
	/// AssetBundleLoad.LoadCommonBundle turns this off while preloading, so unloads build up until
	/// its single UnloadImmediate call.
	/// </summary>
	private bool mIsRemoveImmediate = true;


	public void SetIsRemoveImmediate(bool isRemoveImmediate)
	{
		this.mIsRemoveImmediate = isRemoveImmediate;
	}

	/// <summary>
	/// 位置 预加载以后 需重定向
	/// </summary>
	/// <param name="go"></param>
	public void RedirectGo(GameObject go)
	{
		// For a GameObject carrying a UIAtlas or UIFont, sets its replacement to the cached
		// component of the same name. The cache must already hold that name, for example after
		// SetCommonRes.
		UIAtlas atlas = go.GetComponent<UIAtlas>();
		if (atlas != null)
		{
			if (this.mObjCache.ContainsKey(go.name.ToLower()))
			{
				atlas.replacement = this.GetPrefab(go.name).GetComponent<UIAtlas>();
			} else {
				BJDebug.LogCR("could not find the res " + go.name);
			}
			
		}

		UIFont font = go.GetComponent<UIFont>();
		if (font != null)
		{
			if (this.mObjCache.ContainsKey(go.name.ToLower()))
			{
				font.replacement = this.GetPrefab(go.name).GetComponent<UIFont>();
			} else {
				BJDebug.LogCR("could not find the res " + go.name);
			}
		}
	}
	/// <summary>
	/// 设置common图集
	/// </summary>
	/// <returns></returns>
	public IEnumerator SetCommonRes()
	{
		// Loads the common atlas bundle synchronously with its dependencies. A non-null bundle is
		// expected here.
		AssetBundle ab = BJABManager.GetInstance().GetAssetBundleIncludeDependencySyncByName(COMMON_ATLAS_NAME, PlatformMetaData.Instance.isEncryptAB);
		string[] names = ab.GetAllAssetNames();
		foreach (string assetName in names)
		{
			BJDebug.LogCR("asset name is " + assetName);
			// Assets are loaded one at a time and polled once per frame. Each one must be a
			// GameObject.
			AssetBundleRequest abr = ab.LoadAssetAsync<GameObject>(assetName);
			while (!abr.isDone)
			{
				yield return 0;
			}
			GameObject result = (GameObject)abr.asset;
			this.Handle(result);
			
		}
		// The loaded atlases stay in mObjCache after this bundle is unloaded.
		BJABManager.GetInstance().UnloadByAssetName(COMMON_ATLAS_RES.ToLower(), false, false);
		
	}

	/// <summary>
	/// 同步加载
	/// </summary>
	/// <param name="assetName"></param>
	/// <typeparam name="T"></typeparam>
	/// <returns></returns>
	public T  LoadObject<T>(string assetName) where T: UnityEngine.Object
	{
		// Only GameObject requests can hit the cache. Other types always load the bundle.
		if (typeof(T) == typeof(GameObject))
		{
			GameObject go = this.GetPrefab(assetName);
			if (go != null)
			{
				return (T)System.Convert.ChangeType(go, typeof(T));
			}
		}

		// 加载ab 并获取第一个对象
		AssetBundle ab = BJABManager.GetInstance().GetAssetBundleIncludeDependencySyncByName(assetName, PlatformMetaData.Instance.isEncryptAB);
		if (ab == null)
		{
			BJDebug.LogCR("ab:" + assetName + " is null");
			return null;
		}
		// Non-GameObject assets are returned directly. They are neither cached nor passed to
		// Handle.
		if (typeof(T) != typeof(GameObject))
		{
			return ab.LoadAsset<T>(assetName);
		}

		GameObject goRes = this.LoadAsset(ab, assetName);
		this.Handle(goRes);
		if (this.mIsRemoveImmediate)
		{
			this.UnloadImmediate();
		}

		// Returns the loaded asset, not an instance.
		return (T)System.Convert.ChangeType(goRes, typeof(T));
	}

	/// <summary>
	/// 通过ab加载的ab中获得go 这样产生的go里面如果是atlas
	/// 
	/// 有两种类型
	/// 1、真实的prefab 从上向下切 
	/// 2、atlas并不是直接
	/// </summary>
	/// <param name="assetName"></param>
	private GameObject CreateGoFromLoadedAB(string assetName)
	{
		// Used for atlases named in the link table, loaded synchronously with their dependencies.
		AssetBundle ab = BJABManager.GetInstance().GetAssetBundleIncludeDependencySyncByName(assetName, PlatformMetaData.Instance.isEncryptAB);
		if (ab == null)
		{
			BJDebug.LogCR("error when CreateGoFromLoadedAB ");
			return null;
		}
		GameObject go = this.LoadAsset(ab, assetName);
		return go;
	}

	private GameObject LoadAsset(AssetBundle ab, string assetName)
	{
		float time = Time.realtimeSinceStartup;
		string[] strs = ab.GetAllAssetNames();
		GameObject go = ab.LoadAsset<GameObject>(assetName);
		return go;
	}

	private void Handle(GameObject go)
	{
		// 如果是图集 是字体 特殊处理
		UIAtlas atlas = go.GetComponent<UIAtlas>();
		// An atlas or font is registered without scanning its children. UnloadRes then finds it
		// cached with a UIAtlas, so its own bundle is skipped and only its non-atlas dependencies
		// are queued.
		if (atlas != null)
		{
			List<UIAtlas> atlasList = new List<UIAtlas>();
			atlasList.Add(atlas);
			List<ABPrefabRef> removeList = this.HandleEachSpecial<UIAtlas>(atlasList, ABPrefabType.atlas);
			this.UnloadRes(removeList);
			return;
		}

		UIFont font = go.GetComponent<UIFont>();
		if (font != null)
		{
			List<UIFont> fontList = new List<UIFont>();
			fontList.Add(font);
			List<ABPrefabRef> removeList = this.HandleEachSpecial<UIFont>(fontList, ABPrefabType.font);

			this.UnloadRes(removeList);
			return;
		}

		// 不是特殊资源则直接走normal流程
		if (this.GetPrefab(go.name) == null)
		{
			// Only ordinary prefabs not yet cached go on to HandleGo.
			this.HandleGo(go);
		}
	}

	/// <summary>
	/// 处理一般资源
	/// </summary>
	/// <param name="go"></param>
	private void HandleGo(GameObject go)
	{
		float time = Time.realtimeSinceStartup;
		// 处理自己
		ABPrefabRef result = new ABPrefabRef();
		// The key comes from the object's name, so a later lookup by the requested name hits only
		// if the two match when case is ignored.
		result.keyName = go.name.ToLower();
		result.go = go;
		result.abType = ABPrefabType.go;
		// During LoadCommonBundle this is common priority, which ClearCache calls in that preload
		// keep.
		result.priority = AssetBundleLoad.Instance.GetPriority();
		this.mObjCache[result.keyName] = result;

		// 获得当前gameobject的atlas 和 font
		ICollection<UIAtlas> atlasList = this.GetAtlasList(result.go);
		ICollection<UIFont> fontList = this.GetFontList(result.go);

		// 处理特殊资源
		List<ABPrefabRef> removeList = this.HandleEachSpecial<UIAtlas>(atlasList, ABPrefabType.atlas);

		// 因为特殊资源自己不会产生依赖不在removeList里面 特殊处理
		List<ABPrefabRef> removeList2 = this.HandleEachSpecial<UIFont>(fontList, ABPrefabType.font);

		// Example: prefab "hero" depends on "hero_tex" and on the cached atlas "ui_atlas". The
		// queue gets "hero_tex" and "hero" but not "ui_atlas". The loaded prefab itself stays in
		// mObjCache.
		removeList.Add(result);

		// 通知图集 字体卸载
		this.UnloadRes(removeList);

		this.UnloadRes(removeList2);
	}

	private bool IsAtlas(string assetName)
	{
		// These two names count as atlas-like even when they are not cached.
		if (assetName == COMMON_ATLAS_NAME)
		{
			return true;
		}

		if (assetName == "common_shader")
		{
			return true;
		}

		// Any other name counts only if it is cached and carries a UIAtlas or UIFont. An uncached
		// dependency is therefore queued.
		GameObject go = this.GetPrefab(assetName);
		if (go == null)
		{
			return false;
		}
		
		if (go.GetComponent<UIAtlas> () != null)
		{
			return true;
		}

		if (go.GetComponent<UIFont> () != null)
		{
			return true;
		}

		return false;
	}

	private void UnloadRes(ICollection<ABPrefabRef> myList)
	{
		if (myList == null)
		{
			return;
		}

		foreach (ABPrefabRef refs in myList)
		{
			// A null array means the bundle has no dependencies to queue.
			string[] dependencies = BJABManager.GetInstance().GetDependencyNames(refs.keyName);
			if (dependencies != null)
			{
				foreach (string dependency in dependencies ) 
				{
					if (this.IsAtlas(dependency))
					{
						continue;
					}
					this.mReadyToRemoveList.Add(dependency);
				}
			}

			if (this.IsAtlas(refs.keyName))
			{
				continue;
			}
			
			this.mReadyToRemoveList.Add(refs.keyName);
		}
	}

	/// <summary>
	/// A HashSet, so a dependency queued by several loads is unloaded once.
	/// </summary>
	private HashSet<string> mReadyToRemoveList = new HashSet<string>();
	
	
	/// <summary>
	/// 处理图集资源
	/// </summary>
	/// <param name="myList"></param>
	/// <typeparam name="T"></typeparam>
	private List<ABPrefabRef> HandleEachSpecial<T>(ICollection<T> myList, ABPrefabType abType) where T : MonoBehaviour
	{
		List<ABPrefabRef> removeList = new List<ABPrefabRef>();
		foreach (T t in myList)
		{
			// 已加载 跳出
			if (this.GetPrefab(t.gameObject.name) != null)
			{
				// Already-cached items are skipped and left out of the returned list, so their
				// bundles are not queued again.
				continue;
			}
			// 传入已经完全加载的图集（非从AB列表加载）
			ABPrefabRef result = new ABPrefabRef();
			result.go = t.gameObject;
			result.abType = abType;
			result.priority = AssetBundleLoad.Instance.GetPriority();
			result.keyName = result.go.name.ToLower();
			this.mObjCache[result.keyName] = result;
			removeList.Add(result);
			// Each linked atlas is loaded and handled recursively. The entry is cached before the
			// recursion, so an atlas reached again is skipped and the recursion ends.
			if (this.mAtlasLinkTable.ContainsKey(result.keyName))
			{
				// 一个对象可能有多个图集
				ABAtlasLink link = this.mAtlasLinkTable[result.keyName];
				foreach (string atlasName in link.atlasNames)
				{
					BJDebug.LogCG("atlas name is " + atlasName);

					GameObject atlasGo = this.CreateGoFromLoadedAB(atlasName);
					this.Handle(atlasGo);
				}
			}
		}

		return removeList;
	}

	/// <summary>
	/// 得到图集列表
	/// </summary>
	/// <param name="go"></param>
	/// <returns></returns>
	private ICollection<UIAtlas> GetAtlasList(GameObject go)
	{
		// The true argument includes inactive children. Sprites without an atlas are skipped.
		UISprite[] uiSprites = go.GetComponentsInChildren<UISprite>(true);
		HashSet<UIAtlas> result = new HashSet<UIAtlas>();
		foreach (UISprite uiSprite in uiSprites)
		{
			if (uiSprite.atlas == null)
			{
				continue;
			}
			result.Add(uiSprite.atlas);
		}
		
		return result;
	}

	/// <summary>
	/// 得到字体列表
	/// </summary>
	/// <param name="go"></param>
	/// <returns></returns>
	private ICollection<UIFont> GetFontList(GameObject go)
	{
		// The true argument includes inactive children. Labels without a bitmap font are skipped.
		UILabel[] uiLabels = go.GetComponentsInChildren<UILabel>(true);
		HashSet<UIFont> result = new HashSet<UIFont>();
		foreach (UILabel uiLable in uiLabels)
		{
			if (uiLable.bitmapFont == null)
			{
				continue;
			}
			result.Add(uiLable.bitmapFont);
		}

		return result;
	}

    /// <summary>
    /// Stored on each cache entry. The code here only sets it and never reads it.
    /// </summary>
    enum ABPrefabType
    {
        go,
        atlas,
        font,
    }

}
