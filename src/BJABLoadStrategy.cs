using UnityEngine;
using FL.v1.Security ;
/// <summary>
/// BJAsset load strategy.
/// </summary>
public abstract class BJABLoadStrategy 
{
	// 结果值
	protected AssetBundle mResult;
	// Set when a load ends without a bundle.
	protected bool mIsFailed;
	/// <summary>
	/// 派生类都要实现的(派生类需保存是否成功)
	/// </summary>
	/// <param name="subPath">Sub path.</param>
	public abstract void LoadAssetbundle(string subPath);
	/// <summary>
	/// On by default. Only the constructor that takes a flag changes it.
	/// </summary>
	protected bool mIsEncrypt = true;

	protected ByteArrEncryptDecrypt mBaed = new ByteArrEncryptDecrypt();

	protected BJABLoadStrategy()
	{
	}
	/// <summary>
	/// 得到结果
	/// </summary>
	/// <returns>The result bundle.</returns>
	public AssetBundle GetResultBundle()
	{
		return this.mResult;
	}
	/// <summary>
	/// 是否已经完成匹配
	/// </summary>
	/// <returns>The is finish.</returns>
	public bool IsFinish()
	{
		// A failed load is finished too, with a null result.
		return this.mResult != null || this.mIsFailed;
	}

	public string GetLocalResourcePath(string subPath)
	{
		string path = ResourceManager.LocalRelativePath() + subPath;

		if (path.EndsWith(".bytes"))
		{
			// Resources paths take no extension. Example: "ui/a.bytes" becomes "ui/a".
			path = path.Substring(0, path.Length - 6);
		}
		return path;
	}
}
