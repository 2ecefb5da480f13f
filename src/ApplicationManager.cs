/*
 * Keeps one persistent application object that caps the frame rate at 30, loads or creates a
 * device identifier and, when Status is set, routes Unity log messages into error records. Awake
 * stores the instance, starts Init and keeps the object across scene loads. Init waits a frame,
 * registers a log handler, then reads the saved identifier. Both handlers funnel into errorLog,
 * which merges runs of repeated identical messages before passing records to SendErrorLog.
 * UnloadUnusedAssets spreads asset unloading and garbage collection over separate frames.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class ApplicationManager : MonoBehaviour {

	private const string CONFIG_PATH = "AppData";
	/// <summary>
	/// Set in Awake, so GetInstance returns null until this component has woken.
	/// </summary>
	private static ApplicationManager instance_;
	
	private string uniqueId_;
	/////////////////////////////Log Manager//////////////////
	private const int LOG_TYPE_CLIENT_ERROR = 911;
	/// <summary>
	/// Message text of the most recent reported error, compared by errorLog to detect repeats.
	/// </summary>
	private string lastErrorString_ = null;
	/// <summary>
	/// Count of consecutive identical error messages, reset to 1 whenever a new message is
	/// reported.
	/// </summary>
	private int errorTime_ = 0;
	public bool Status = false;
	////////////////////////////////////////////////////////
	
	void Awake()
    {
		Application.targetFrameRate = 30;
		instance_ = this;
		StartCoroutine (Init ());
        DontDestroyOnLoad(this.gameObject);
	}
	
	public static ApplicationManager GetInstance() {
		return instance_;
	}

	public IEnumerator Init ()
    {
        // Yielding a plain value waits one frame, so Status can still be set after Awake before it
        // is read here.
        yield return 2;
		
		if (this.Status){
			if (PlatformMetaData.Instance.isDebugMode) {
				Application.logMessageReceived += DevelopLog;
			} else {
				Application.logMessageReceived += HandleLog;
			}
		}
		
		// The identifier falls back to the MAC address when the file is missing or the stored
		// value is blank, and the result is written back so later runs reuse it.
		JsonValue configJson = BJUtility.ReadJsonFromFile(CONFIG_PATH);
		if(configJson == null) {
			uniqueId_ = PlatformUtility.GetMacAddress();
			Save();
		} else {
			uniqueId_ = configJson.Get ("uniqueId").GetString();
			if(uniqueId_ == null || string.IsNullOrEmpty(uniqueId_.Trim())) {
				uniqueId_ = PlatformUtility.GetMacAddress();
				Save();
			}	 
		}
	}
	
	public string GetUniqueId() {
		return uniqueId_;
	}
	
	public void Save () {
		JsonValue jsonValue = new JsonValue ();
		jsonValue.Add ("uniqueId", uniqueId_);
		BJUtility.WriteJsonToFile (jsonValue, CONFIG_PATH);
	}
	
	/// <summary>
	/// Debug-mode handler: only exceptions are shown, as an on-screen tip when a UIManager exists
	/// and in the console, before being recorded like any other error.
	/// </summary>
	public void DevelopLog (string logString, string stackTrace, LogType type) {
		if (type == LogType.Exception) {
			string s = "LogString:" + logString;
			s += "\nStackTrace:" + stackTrace;
			if (UIManager.HasInstance()) {
				BasicWidgetFactory.GetInstance().CreateLightTip(s);
			}
			Debug.Log("[ApplicationManager] " + s);

			errorLog(logString, stackTrace, type);
		}
	}
	
	public void HandleLog (string logString, string stackTrace, LogType type)
    {
		errorLog(logString, stackTrace, type);
	}

	/// <summary>
	/// Only Error and Exception types are recorded. Repeats of the same text only bump the counter;
	/// when a different message arrives after a run longer than 10, a summary prefixed with the
	/// count goes out first. Example: a message seen 12 times, then a new one, sends "12_" plus the
	/// old text, then the new message, and resets the counter to 1.
	/// </summary>
	private void errorLog(string logString, string stackTrace, LogType type){
		
		if (type == LogType.Error || type == LogType.Exception){
			JsonValue logInfo = JsonValue.Object();
			if (lastErrorString_ == logString){
				errorTime_++;
			} else {
				if (lastErrorString_ != null && errorTime_ > 10){
					logInfo.Add ("logString", errorTime_+"_"+lastErrorString_);
					logInfo.Add ("stackTrace", stackTrace);
					logInfo.Add ("logType", (int)type);
					SendErrorLog (logInfo, LOG_TYPE_CLIENT_ERROR);
				}	
				logInfo.Add ("logString", logString);
				logInfo.Add ("stackTrace", stackTrace);
				logInfo.Add ("logType", (int)type);
				SendErrorLog (logInfo, LOG_TYPE_CLIENT_ERROR);
				lastErrorString_ = logString;
				errorTime_ = 1;
			}	
		}
	}


	public void SendErrorLog (JsonValue jsonData, int logType) {
	}

	private void SendErrorLogSuccess(JsonValue jsonData) {}
	
	public void UnloadUnusedAssets() {
		StartCoroutine(UnloadUnusedAssetsCallback());
	}
	
	/// <summary>
	/// Each yield waits a frame, so unloading and collection do not land in the same frame as the
	/// request.
	/// </summary>
	public IEnumerator UnloadUnusedAssetsCallback() {
		yield return 2;
		Resources.UnloadUnusedAssets();
		
		yield return 2;
		GC.Collect();
	}
	
}
