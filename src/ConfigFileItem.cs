/*
 * Holds one config file's id and MD5 checksum and converts them to and from a JSON object with
 * "configId" and "configMD5" keys.
 */
using UnityEngine;
public class ConfigFileItem
{
	public string configId_;
	public string configMD5_;

	public ConfigFileItem(){}

	public ConfigFileItem(string configName, string configMD5){
		configId_ = configName;
		configMD5_ = configMD5;
	}

	/// <summary>
	/// Always returns true; neither value is checked.
	/// </summary>
	public bool Init(JsonValue jsonData) {
		configId_ = jsonData.Get("configId").GetString();
		configMD5_ = jsonData.Get("configMD5").GetString();
		return true;
	}
	
	public JsonValue ToJsonValue() {
		JsonValue jsonData = new JsonValue();
		jsonData.Add("configId", configId_);
		jsonData.Add("configMD5", configMD5_);
		return jsonData;
	}

	public string GetConfigId(){
		return configId_;
	}

	public string GetConfigMD5(){
		return configMD5_;
	}
}
