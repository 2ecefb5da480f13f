using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.SceneManagement;

/// <summary>
/// Single scene component that loads prefabs either from asset bundles (through BJABCache) or from
/// local Resources, depending on PlatformMetaData.Instance.isUseAssetBundle.
/// </summary>
public class AssetBundleLoad : MonoBehaviour
{
	public class GameObjectRef
	{
		public string keyName;
		public GameObject go;

		public GameObjectRef (string keyName, GameObject go)
		{
			this.keyName = keyName;
			this.go = go;
		}
	}

	private const string prefab = ".prefab";
	/// <summary>
	/// Number of LoadCommonPipe coroutines started in parallel. They all share one index into
	/// mAbConfigs.
	/// </summary>
	private const int MaxAsyncLoadingCount = 4;
	private static AssetBundleLoad mInstance;

	private int mLoadingAbIndex;
	private int mLoadingFinishAb;
	public ResConfig resConfig;
	private string[] preLoadAtlas = new string[] {
		"bg_atlas","main_atlas","border_atlas","build_function_atlas","equipment_icon","equipment_icon_gray",
		"knapsack_gray_atlas","knapsack_atlas","misc_icon_atlas","player_icons_atlas","player_icons_gray_atlas",
		"skill_icon_atlas","skill_icon_gray_atlas","normalFont","numberFont",
		"blackFont_atlas", "iconLabel",
		"loading_panel", "shadercontainer","eidoloninfopanel"
	};


	public ABAtlasLink[] atlasNamesTypes = new ABAtlasLink[0];
	public GameObject[] preRedirectGos = new GameObject[0];
	private BJABCache abPreCache = new BJABCache();

	//临时做的Cache
	private Dictionary<string, string> mPathCache = new Dictionary<string, string>();
	/// <summary>
	/// Used only when asset bundles are off. Keys are the asset names exactly as passed in.
	/// </summary>
	private Dictionary<string, GameObjectRef> mObjCache = new Dictionary<string, GameObjectRef>();
	// 这个缓存是永久的
	private Dictionary<string, GameObject> mSpecialCache = new Dictionary<string, GameObject>();
	private List<assetbundleConfig> mAbConfigs = new List<assetbundleConfig>();

	// 当前资源优先级
	private BJABPriority mCurPiority = BJABPriority.normal;
	private LoadContainerWhenTest mLoadContainer = new LoadContainerWhenTest();
	void Awake ()
	{
		// The last instance to run Awake becomes Instance. Instance is null until some instance
		// has run Awake.
		mInstance = this;
		// The atlas link table must be filled before any load that handles atlases or fonts.
		this.abPreCache.SetAtlasLink(this.atlasNamesTypes);
	}

	public static AssetBundleLoad Instance {
		get { return mInstance; }
	}

	#region Cache
	public GameObject GetSpecialObj(string pathName)
	{
		if (mSpecialCache.ContainsKey(pathName)) {
			return mSpecialCache[pathName];
		}

		return null;
	}

	public void AddSpecialObj(string pathName, GameObject go)
	{
		// The object survives scene loads. It leaves this cache only through RemoveSpeicalObj.
		GameObject.DontDestroyOnLoad (go);
		mSpecialCache[pathName] = go;
	}

	public void RemoveSpeicalObj (string pathName)
	{
		if (mSpecialCache.ContainsKey(pathName)) {
			Destroy (mSpecialCache[pathName]);
			mSpecialCache.Remove(pathName);
		}
	}

	/// <summary>
	/// 重置Cache(新场景需要oreload的时候用)
	/// </summary>
	public void UnloadCachedObjects (BJABPriority priority = BJABPriority.player)
	{
		// The local cache is always emptied whole. The bundle cache keeps only entries whose
		// priority is not above the given one.
		this.mObjCache.Clear ();
		this.abPreCache.ClearCache(priority);
	}

	public void ChangePriority(BJABPriority from, BJABPriority to)
	{
		if (PlatformMetaData.Instance.isUseAssetBundle)
		{
			this.abPreCache.ChangePriority(from, to);
		}
	}

	public void RemoveObjInCache (string name)
	{
		// Lowercased, which matches the lowercase keys of the bundle cache.
		name = name.ToLower();
		if (!PlatformMetaData.Instance.isUseAssetBundle)
		{
			if (this.mObjCache.ContainsKey(name))
			{
				this.mObjCache.Remove(name);
			}		
		} else {
			this.abPreCache.RemoveObjInCache(name);
		}

	}

	/// <summary>
	/// 得到Prefab
	/// </summary>
	/// <returns>The prefab.</returns>
	public GameObject GetPrefab (string assetName)
	{
		if (!PlatformMetaData.Instance.isUseAssetBundle) {
			if (this.mObjCache.ContainsKey (assetName)) {
				return this.mObjCache [assetName].go;
			} else {
				BJDebug.LogCR ("assetName is " + assetName + " could not be found");
				return null;
			}
		} else {
			return this.abPreCache.GetPrefab(assetName);
		}
	}

	#endregion
	/// <summary>
	/// 加载资源
	/// </summary>
	/// <returns>The object.</returns>
	/// <param name="assetName">Asset name.</param>
	/// <param name="extension">Extension.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public T LoadObject<T> (string assetName, string extension = prefab) where T: UnityEngine.Object
	{
		if (!PlatformMetaData.Instance.isUseAssetBundle) {
			T asset = null;
			// A cache hit is only possible when GameObject is requested. Other types always go to
			// disk.
			if (this.mObjCache.ContainsKey (assetName) && typeof(T) == typeof(GameObject)) {
				return (T)System.Convert.ChangeType ((this.mObjCache [assetName].go), typeof(T));
			}
			if (PlatformMetaData.Instance.isResBinder) {
				string path = ResBinderManage.GetResBinderManage (assetName);
				// A name unknown to the binder returns null without logging.
				if (path == null) {
					return (T)(object)null;
				}
				asset = Resources.Load<T> (path);

				if (asset == null) {
					BJDebug.Log ("【assetName】:" + assetName + ",【t】:" + path);
				}
			} else {
				string nameWithExt = assetName + extension;
				string path = string.Empty;
				// The recursive directory search runs only once per name. Later calls reuse the
				// stored path, including an empty one.
				if (this.mPathCache.ContainsKey (nameWithExt)) {
					path = this.mPathCache [nameWithExt];
				} else {
					path = ResourcesPath (Application.dataPath + "/Res/", nameWithExt);
					this.mPathCache [nameWithExt] = path;
				}
#if UNITY_EDITOR
				asset = UnityEditor.AssetDatabase.LoadAssetAtPath<T> (path);
#endif
			}
			if (typeof(T).Equals (typeof(GameObject)) && asset != null) {
				GameObject go = (GameObject)System.Convert.ChangeType (asset, typeof(GameObject));
				AddToCache (assetName, go);
			}
			return asset;
		} else {
			return this.abPreCache.LoadObject<T>(assetName);
		}
	}
		/// <summary>
		/// 加载场景 先加载 ab 内的资源 load后自动加载场景
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
	public AsyncOperation LoadLevelAsync (string name)
	{
		if (PlatformMetaData.Instance.isUseAssetBundle) {
			// The scene's bundle and its dependencies are loaded, and all of its assets pulled in,
			// before the scene load starts, so the scene can resolve them.
			AssetBundle ab =  BJABManager.GetInstance().GetAssetBundleIncludeDependencySyncByName(name, PlatformMetaData.Instance.isEncryptAB);
			if (ab != null) {
				BJDebug.LogCR ("have ab found and load" + name);
				ab.LoadAllAssets ();
			} else {
				BJDebug.LogCR ("no ab found " + name);
			}
		}
		AsyncOperation asy =  SceneManager.LoadSceneAsync(name);

		return asy;
	}

		/// <summary>
		/// 同步创建对象
		/// </summary>
		/// <returns>The game object.</returns>
		/// <param name="assetName">Asset name.</param>
	public GameObject CreateGameObject (string assetName)
	{
	    GameObject asset = null;

		asset =  this.LoadObject<GameObject>(assetName, prefab);
		

		if (asset == null) {
			BJDebug.LogCR ("CreateGameObject Fail, Null: " + assetName);
			return null;
		}
		// Instantiate runs only on a successful load. A failure is logged and returns null.
		GameObject go = (GameObject)Instantiate (asset);
		// Overrides the "(Clone)" suffix, so the instance name equals the asset name used as a
		// cache key.
		go.name = assetName;
		return go;
	}
	
	void AddToCache (string keyName, GameObject cachedGO)
	{
		this.mObjCache [keyName] = new GameObjectRef (keyName, cachedGO); 
	}

	/*========================
	 *   AsyncLoading
	 * =======================*/
	public IEnumerator CreateGameObjectAsync(string assetName)
	{
		// Asynchronously load our asset from the resources
		if (!PlatformMetaData.Instance.isUseAssetBundle)
		{
			// Already cached, so nothing is loaded again.
			if (mObjCache.ContainsKey(assetName))
			{
				yield break;
			}

			if (PlatformMetaData.Instance.isResBinder) 
			{
				string binderPath = ResBinderManage.GetResBinderManage (assetName);
				if (binderPath == null) {
					yield break;
				}
				ResourceRequest callback = Resources.LoadAsync (binderPath);
				// Polled once per frame until the request completes.
				while (!callback.isDone) {
					yield return 1;
				}

				if (callback.asset != null) {
					GameObject result = callback.asset as GameObject;
					AddToCache (assetName, result);
				}
				yield break;
			}

			string nameWithExt = assetName + prefab;
			string path = string.Empty;
			if (this.mPathCache.ContainsKey(nameWithExt))
			{
				path = this.mPathCache [nameWithExt];
			} else {
				path = ResourcesPath(Application.dataPath + "/Res/", nameWithExt);
				this.mPathCache[nameWithExt] = path;
			}
#if UNITY_EDITOR
			GameObject loaded = UnityEditor.AssetDatabase.LoadAssetAtPath<GameObject>(path);
			if (loaded != null) {
				AddToCache (assetName, loaded);
			}
#endif
			yield return 0;

		} else {
			yield return StartCoroutine(this.abPreCache.LoadGameObjectAsync(assetName));
		}
	}

	public string ResourcesPath (string path, string name)
	{
		// Searches all subfolders. Exactly one match is required: none or several give an empty
		// string.
		string[] searchInFolder = Directory.GetFiles (path, name, SearchOption.AllDirectories);
		if (searchInFolder.Length == 0) {
			// Falls back to Resources once. The fallback path does not contain "/Res/", so the
			// recursion stops there.
			if (path.IndexOf ("/Res/") != -1) {
				return ResourcesPath (Application.dataPath + "/Resources/", name);
			}
			BJDebug.LogCR ("读取错误，不存在" + name + "资源,请检查文件命名！");
			return string.Empty;
		} else if (searchInFolder.Length > 1) {
			BJDebug.LogCR ("读取错误，存在相同名字的" + name);
			foreach (var one in searchInFolder) {
				BJDebug.Log(one);
			}
			return string.Empty;
		}

		// Example: dataPath "/p/Assets" and file "/p/Assets/Res/ui/a.prefab" give
		// "Assets/Res/ui/a.prefab".
		string p = (searchInFolder [0]).Replace ((Application.dataPath), string.Empty);
		p = "Assets" + p;
		return p;
	}
	
	void UpdateEnd ()
	{
	}

	#region 资源切换

	/// <summary>
	/// 切换场景时的通用预加载
	/// </summary>
	/// <returns>The common bundle.</returns>
	public IEnumerator LoadCommonBundle()
	{
		if (PlatformMetaData.Instance.isUseAssetBundle)
		{
			// While preloading, new cache entries take common priority and bundle unloads are
			// deferred instead of done per load.
			this.mCurPiority = BJABPriority.common;
			this.abPreCache.SetIsRemoveImmediate(false);
			float time = Time.realtimeSinceStartup;
			// 加载所有bundle依赖
			this.mAbConfigs.Clear();
			this.mLoadingAbIndex = 0;
			this.mLoadingFinishAb = 0;
			this.resConfig = ioo.resourceManager.LocalResConfig;
			foreach (assetbundleConfig ab in ioo.resourceManager.LocalResConfig.assetBundleConfigs)
			{
				if (ab.isCommon)
				{
					this.mAbConfigs.Add(ab);
				}
			}

			// The pipes read and advance mLoadingAbIndex without yielding in between. Coroutines
			// run on the main thread, so each config is taken by exactly one pipe.
			for (int i = 0; i < MaxAsyncLoadingCount; i++)
			{
				BJABManager.GetInstance().StartCoroutine(LoadCommonPipe(i));
			}

			// end unload
			AssetBundleUnLoad.Create(BJABPriority.common);

			// Waits until every pipe has counted its bundle as finished. With no common bundles
			// the count is 0 and nothing waits.
			while (this.mLoadingFinishAb < this.mAbConfigs.Count)
			{
				yield return 0;
			}

			BJDebug.LogCR(" offset dependency time is " + (Time.realtimeSinceStartup - time));
			// The common atlases are cached before the prefabs, so the prefabs' atlas lookups find
			// them already present.
			yield return StartCoroutine(this.abPreCache.SetCommonRes());

			// 加载main prefab
			foreach (BJABManager.AssetBundleRef abr in BJABManager.GetInstance().GetABRefList())
			{
				if (abr.config.isGo)
				{
					BJDebug.LogCR("loading the go " + abr.config.bundleName);
					yield return StartCoroutine(this.abPreCache.LoadGameObjectAsync(abr.config.bundleName));
				}
			}

			// Flushes every unload deferred during the preload in one pass.
			this.abPreCache.UnloadImmediate();

			yield return 1;
			System.GC.Collect();
			yield return 1;
			Resources.UnloadUnusedAssets();
			yield return 1;
			// Restores immediate unloading and normal priority for loads after the preload.
			this.abPreCache.SetIsRemoveImmediate(true);
			this.mCurPiority = BJABPriority.normal;
		}
		yield return null;
	}

	public void RedirectRes()
	{
		if (PlatformMetaData.Instance.isUseAssetBundle)
		{
			foreach (GameObject go in preRedirectGos)
			{
				this.abPreCache.RedirectGo(go);
			}
		}
	}
	/// <summary>
	/// Loads the common resource without AB.
	/// </summary>
	/// <returns>The common resource without AB.</returns>
	public IEnumerator LoadCommonResWithoutAB()
	{
		this.mCurPiority = BJABPriority.common;
		float time = Time.realtimeSinceStartup;
		mLoadContainer = new LoadContainerWhenTest();
		mLoadContainer.DoLoadCommonRes();
		foreach (string candidate in mLoadContainer.GetCandidates())
		{
			// Budget of 10 seconds. After it runs out, the remaining candidates are skipped, but
			// the loop still walks them.
			if (Time.realtimeSinceStartup - time < 10)
			{
				mLoadContainer.LoadFileByName(candidate);
				yield return 0;
			}
		}
		BJDebug.LogCR("count is " + mLoadContainer.GetCandidates().Count);
		this.mCurPiority = BJABPriority.normal;
		BJDebug.LogCR(" offset dependency time is " + (Time.realtimeSinceStartup - time));
	}

	public void SetObjPriority(BJABPriority priority, string name)
	{
		if (PlatformMetaData.Instance.isUseAssetBundle)
		{
			this.abPreCache.SetObjPriority(priority, name);
		}
	}

	/// <summary>
	/// Worker that keeps taking the next unclaimed common bundle until none are left.
	/// </summary>
	private IEnumerator LoadCommonPipe(int id)
	{
		while (this.mLoadingAbIndex < this.mAbConfigs.Count)
		{
			assetbundleConfig ab = this.mAbConfigs[this.mLoadingAbIndex];
			this.mLoadingAbIndex++;
			yield return StartCoroutine(BJABManager.GetInstance().GetAssetBundleASyncByName(ab.bundleName, PlatformMetaData.Instance.isEncryptAB));

			this.mLoadingFinishAb++;
		}
	}

	public BJABPriority GetPriority()
	{
		return this.mCurPiority;
	}

	public void SetPriority(BJABPriority priority)
	{
		this.mCurPiority = priority;
	}
	#endregion

	public bool ContainsCache(string assetName)
	{
		return this.mObjCache.ContainsKey(assetName);
	}
}
