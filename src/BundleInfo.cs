/*
 * Holds a bundle's name and MD5 string. It is built either from a JSON object or from plain
 * strings, and ToJsonValue writes it back under the same "md5" and "name" keys the JSON
 * constructor reads, so the two round-trip.
 */
using UnityEngine;

public class BundleInfo
{
    public BundleInfo(JsonValue json)
    {
        md5_ = json.Get("md5").GetString();
        bundlename_ = json.Get("name").GetString();
        Debug.Log("bundle name is " + bundlename_);
    }

    public BundleInfo(string md5, string bundleName)
    {
        md5_ = md5;
        bundlename_ = bundleName;
    }

    public JsonValue ToJsonValue()
    {
        JsonValue json = new JsonValue();
        json.Add("md5", md5_);
        json.Add("name", bundlename_);
        return json;
    }

    public void SetMD5(string val) { md5_ = val; }
    public void SetBundleName(string val) { bundlename_ = val; }
    public string GetMD5() { return md5_; }
    public string GetBundleName() { return bundlename_; }

    private string md5_;

    private string bundlename_;
}
