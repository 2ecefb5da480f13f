/*
 * Serializable id/model path records; each subclass adds a single integer field.
 */
using System;

[Serializable]
public class FactoryItemPair
{
	public string id;
	public string modelPath;
	/// <summary>
	/// Defaults to true for new or deserialized records lacking the field.
	/// </summary>
	public bool isShow = true;
}

[Serializable]
public class BundleModelPair : FactoryItemPair
{
	public int seledName;
}

[Serializable]
public class UnitModelPair : BundleModelPair
{
	public int level;
}
