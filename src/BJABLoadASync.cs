/*
 * Loads one asset bundle in a coroutine hosted by a given MonoBehaviour and reports the outcome
 * through the base class's result and failure fields, which IsFinish and GetResultBundle read. A
 * file at the local bundle URL is loaded from disk. Otherwise the bytes come from a TextAsset in
 * Resources. ReadAllBytes separately reads a whole file into mBuff across frames.
 */
using System;
using UnityEngine;
using System.Collections;
using System.IO;

public class BJABLoadASync : BJABLoadStrategy 
{
	private byte[] mBuff;
	/// <summary>
	/// Hosts the coroutines. Destroying it or deactivating its GameObject stops a load in progress.
	/// </summary>
	private MonoBehaviour mMono;

	public BJABLoadASync(MonoBehaviour mono)
	{
		this.mMono = mono;
	}

	/// <summary>
	/// The flag is read only by ReadAllBytes. Without it, the base default of true applies.
	/// </summary>
	public BJABLoadASync(MonoBehaviour mono, bool isEncrypt)
	{
		this.mMono = mono;
		this.mIsEncrypt = isEncrypt;
	}

	public override void LoadAssetbundle(string subPath)
	{
		float time = Time.realtimeSinceStartup;
		// A null result that has not failed means not finished, as read by IsFinish.
		mResult = null;
		mIsFailed = false;
		this.mMono.StartCoroutine(LoadAssetbundleImpl(subPath));
	}

	public void FinishLoading(AssetBundle abResult)
	{
		mResult = abResult;
	}

	IEnumerator LoadAssetbundleImpl(string subPath)
	{
		TextAsset asset = null;
		string path = ResourceManager.GetAssetBundleUrl(DataSource.Local, subPath);
		AssetBundleCreateRequest acr = null;
		if (File.Exists(path)) 
		{
			acr = AssetBundle.LoadFromFileAsync(path);
		} else {
			// The Resources path drops a trailing ".bytes", as GetLocalResourcePath does.
			path = this.GetLocalResourcePath(subPath);
			ResourceRequest callback = Resources.LoadAsync(path);
			while (!callback.isDone) 
			{
				yield return null;
			}
			asset = callback.asset as TextAsset;
			if (asset != null)
			{
				byte[] buff = asset.bytes;
				acr = AssetBundle.LoadFromMemoryAsync(buff);
			} else {
				// When neither exists, the load fails with a null result.
				mIsFailed = true;
				yield break;
			}
		}

		yield return acr;
		if (asset != null)
		{
			// The TextAsset is released once the bundle has been built from its bytes.
			Resources.UnloadAsset(asset);
		}
		// If FinishLoading supplied a bundle during the wait, that one is kept and this request's
		// bundle is ignored.
		if (this.mResult != null)
		{
			yield break;
		}
		this.mResult = acr.assetBundle;
		if (this.mResult == null )
		{
			Debug.Log("Failed to load AssetBundle!");
			mIsFailed = true;
			yield break;
		}
	}

	public IEnumerator ReadAllBytes(string path)
	{
		using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.ReadWrite))
		{
			this.mBuff = new byte[fs.Length];
			// The read is started with this object as state and polled once per frame until
			// complete.
			IAsyncResult result = fs.BeginRead(this.mBuff, 0, (int)fs.Length, null, this);
			// 立即返回Result并判断IsCompleted
			while (!result.IsCompleted)
			{
				//除非你进行把这一视同样代码转移到一个异步的回调。不然当你读这个值的时候,操作可能尚未完成。
				//这不太可能发生循环,因为可能是你的应用做的其他工作，但实际应用程序中,
				//你可能还需要注意确保操作已经完成，与示例轮询Result.IsCompleted标志设置为
				// 当你完成读取了byte
				yield return 0;
			}
			if (this.mIsEncrypt)
			{
				// mBuff is replaced with the output of mBaed.EncryptBytes.
				this.mBuff = mBaed.EncryptBytes(this.mBuff);
			}
			fs.Close();
		}
	}
}
