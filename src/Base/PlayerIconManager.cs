/*
 * Resolves the picture shown by each registered PlayerIconController. LoadIcon tries the
 * PicFileOper file store first, then the in-memory textures, then a queued download, and otherwise
 * falls back to the default icon. Downloads run one at a time in a single coroutine that drains
 * urldownloadQueue and looks up each entry's type in urlToType. Successful results go to every
 * controller whose IconStr matches. CheckDownLoad counts attempts per URL in downloadDic and caps
 * retries. Clear removes the event listeners that the constructor registers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Base {
	public class PlayerIconManager : LMonoBehaviour {

		/// <summary>
		/// Responses with fewer bytes than this are dropped, and no controller or callback receives
		/// them.
		/// </summary>
		private const int MIN_TEX_SIZE=128;
		/// <summary>
		/// Used in CheckDownLoad; with 3, one URL passes three checks and is refused from the
		/// fourth on.
		/// </summary>
		private const int MAX_DOWNLOAD_TIMES=3;

		/// <summary>
		/// Set by the constructor and reset to null in Clear.
		/// </summary>
		public static PlayerIconManager Instance;

		private string userGpId;

		/// <summary>
		/// Controllers that receive icons of type Player; fbctrList holds those of type FbPlayer.
		/// </summary>
		List<PlayerIconController> ctrList=new List<PlayerIconController>();

		List<PlayerIconController> fbctrList=new List<PlayerIconController>();

		/// <summary>
		/// Icon strings waiting for the coroutine; urlToType keeps each one's type, and a later
		/// StartDownload for the same string overwrites it.
		/// </summary>
		Queue<string> urldownloadQueue=new Queue<string>();
		Dictionary<string,PlayerIconType> urlToType=new Dictionary<string,PlayerIconType>();

		public string Link="http://203.0.113.10:8080/upload/";

		Coroutine downloadTask;

		public string curIconStr;
		/// <summary>
		/// Textures already downloaded, keyed by icon string, so LoadIcon can reuse them without
		/// another request.
		/// </summary>
		Dictionary<string,Texture> urlToTex=new Dictionary<string, Texture>();
		/// <summary>
		/// True while the coroutine runs, so StartDownload only enqueues instead of starting a
		/// second one.
		/// </summary>
		bool downloading;
		Dictionary<string,int> downloadDic=new Dictionary<string, int>();
		/// <summary>
		/// Seconds one request may run before the coroutine treats it as failed.
		/// </summary>
		float downloadTimeLimit=30;

		/// <summary>
		/// Holds only the most recent DownLoadFbIcon callback, and it is invoked after every
		/// successful download, whatever its URL.
		/// </summary>
		System.Action<Texture> onAction;

		bool urldownloading;

		/// <summary>
		/// Cleared before each successful SetIcon so that only the first matching controller saves
		/// the bytes and fills urlToTex.
		/// </summary>
		bool alreadyReset;

		public PlayerIconManager (LSharpBehavior behavior):base(behavior){
			Instance=this;
			EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info",ListenPlayerInfo);
			EventNotificationCenter.GetInstance().AddListener("player_info_clear", ClearPlayerInfo);
			EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
		}

		/// <summary>
		/// Replaces Link with the configured download base, records the local GpId used by
		/// UpdatePlayerIcon and subscribes to icon changes.
		/// </summary>
		void ListenPlayerInfo(JsonValue json)
		{
			Link=GameConfigValuesManager.Instance.GetStrValue("playerPhotoDownloadUrl");
			userGpId=PlayerInfo.GetInstance().GetGpId();
			PlayerInfo.GetInstance().IconUpdateEvent+=UpdatePlayerIcon;
		}

		void ClearPlayerInfo()
		{
			ClearCtrlList();
			PlayerInfo.GetInstance().IconUpdateEvent-=UpdatePlayerIcon;
		}

		/// <summary>
		/// Drops controllers flagged IsClear from both lists.
		/// </summary>
		public void ClearCtrlList()
		{
			ctrList=GetCleanList(ctrList);
			fbctrList=GetCleanList(fbctrList);
		}

		void Clear()
		{
			Instance=null;
			ClearPlayerInfo();
			EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", ListenPlayerInfo);
			EventNotificationCenter.GetInstance().RemoveListener("player_info_clear", ClearPlayerInfo);
			EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);

			if(downloadTask!=null)
			{
				StopCoroutine(downloadTask);
			}
		}

		public void AddIconCtr(PlayerIconController iconCtr)
		{
			if(!ctrList.Contains(iconCtr))
			{
				ctrList.Add(iconCtr);
			}
		}

		public void AddFbCtr(PlayerIconController iconCtr)
		{
			if(!fbctrList.Contains(iconCtr))
			{
				fbctrList.Add(iconCtr);
			}
		}

		/// <summary>
		/// The order is file store, memory, download, default. Because &amp;&amp; short-circuits,
		/// CheckDownLoad runs last, so its counter rises only for strings that are not already
		/// queued and are not integers (atlas sprite names, as SystemIconController lists them).
		/// </summary>
		public void LoadIcon(PlayerIconController iconCtr,PlayerIconType type)
		{
			if(PicFileOper.IsContainsIcon(iconCtr.IconStr))
			{
				byte[] bytes=PicFileOper.GetIcon(iconCtr.IconStr);
				iconCtr.SetIcon(iconCtr.GpID,iconCtr.IconStr,bytes);
			}
			else if(urlToTex.ContainsKey(iconCtr.IconStr))
			{
				iconCtr.SetTex(urlToTex[iconCtr.IconStr]);
			}

			else if(!urldownloadQueue.Contains(iconCtr.IconStr)&&!PlayerIconController.IsInt(iconCtr.IconStr)&&CheckDownLoad(iconCtr.IconStr))
			{
				StartDownload(iconCtr.IconStr,type);
			}
			else 
			{
				SetDefautIcon(iconCtr.IconStr,type);
			}
		}

		/// <summary>
		/// Prunes ctrList, then points every controller showing the local player's GpId at the new
		/// icon.
		/// </summary>
		void UpdatePlayerIcon(string newIcon)
		{
			ctrList=GetCleanList(ctrList);
			foreach(PlayerIconController iconCtr in ctrList)
			{
				if(userGpId.Equals(iconCtr.GpID))
				{
					iconCtr.Set(userGpId,newIcon);
				}
			}
		}

		void StartDownload(string url,PlayerIconType type)
		{
			urldownloadQueue.Enqueue(url);
			urlToType[url]=type;
			if(!downloading)
			{
				downloading=true;
				downloadTask=StartCoroutine(_DownloadIconByUrl(type));
			}
		}

		/// <summary>
		/// Uses type FbdownLoad. SetIcon applies no controller list for that type, and
		/// GetDownloadUrl uses the URL as given, so the texture reaches only onAction.
		/// </summary>
		public void DownLoadFbIcon(string url,System.Action<Texture> OnAction)
		{
			onAction=OnAction;
			if(CheckDownLoad(url))
			{
				StartDownload(url,PlayerIconType.FbdownLoad);
			}
		}

		/// <summary>
		/// The type argument only seeds the variable; each dequeued item takes its own type from
		/// urlToType.
		/// </summary>
		IEnumerator _DownloadIconByUrl(PlayerIconType type)
		{
			while(true)
			{
				if(urldownloadQueue.Count<=0)
				{
					urldownloading=false;
					downloading=false;
					yield break;
				}
				urldownloading=true;
				string iconStr=urldownloadQueue.Dequeue();
				type=urlToType[iconStr];
				string url=GetDownloadUrl(iconStr,type);
				WWW download=new WWW(url);
				float timeSpend=0;
				// Polls every 0.1 s; with a 30 s limit this gives up after about 300 polls.
				while(!download.isDone&&timeSpend<downloadTimeLimit)
				{
					yield return new WaitForSeconds(0.1f);
					timeSpend+=0.1f;
				}
				if(download.isDone&&string.IsNullOrEmpty(download.error))
				{
					if(download.bytesDownloaded<MIN_TEX_SIZE){
						continue;
					}

					Texture tex=download.texture;
					alreadyReset=false;
					SetIcon(tex,download.bytes,type,iconStr);
						if(onAction!=null)onAction(tex);
					urldownloading=false;

					download.Dispose();
				}
				else 
				{
					// Failed requests go to the back of the queue while CheckDownLoad allows it. A
					// URL queued by LoadIcon (count 1) fails, then is retried at counts 2 and 3,
					// and on a failure at count 4 gets the default icon.
					if(CheckDownLoad(iconStr))
					{
						urldownloadQueue.Enqueue(iconStr);
					}
					else
					{
						SetDefautIcon(iconStr,type);
					}
					download.Dispose();
				}
			}
		}

		/// <summary>
		/// Types other than Player and FbPlayer are not applied to any controller.
		/// </summary>
		public void SetIcon(Texture tex,byte[] bytes,PlayerIconType type,string url)
		{
			if(type==PlayerIconType.Player)
			{
				SetIconList(ctrList,url,bytes,tex);
			}
			else if(type==PlayerIconType.FbPlayer)
			{
				SetIconList(fbctrList,url,bytes,tex);
			}
		}

		public void SetDefautIcon(string iconStr,PlayerIconType type)
		{
			if(type==PlayerIconType.Player)
			{
				foreach(PlayerIconController iconCtr in ctrList)
				{
					if(iconCtr!=null&&iconCtr.IconStr==iconStr)
					{
						if(!alreadyReset)
						{
							alreadyReset=true;
						}
						iconCtr.SetDefault("0");
					}
				}
			}
			else if(type==PlayerIconType.FbPlayer){
				foreach(PlayerIconController iconCtr in fbctrList)
				{
					if(iconCtr!=null&&iconCtr.IconStr==iconStr)
					{
						if(!alreadyReset)
						{
							alreadyReset=true;
						}
						iconCtr.SetDefault("0");
					}
				}
			}
		}

		public void SetIconList(List<PlayerIconController> IconList,string url,byte[] bytes,Texture tex)
		{
			foreach(PlayerIconController iconCtr in IconList)
			{
				if(iconCtr!=null&&iconCtr.IconStr==url)
				{
					if(!alreadyReset)
					{
						PicFileOper.SaveIcon(iconCtr.IconStr,bytes);
						if(!urlToTex.ContainsKey(iconCtr.IconStr))
						{
							urlToTex.Add(iconCtr.IconStr,tex);
						}
						alreadyReset=true;
					}
					iconCtr.SetTex(tex);
				}
			}
		}

		/// <summary>
		/// Player icon strings are appended to Link with no separator added; the Fb types are
		/// already full URLs.
		/// </summary>
		public string GetDownloadUrl(string url,PlayerIconType type)
		{
			switch (type) {
			case PlayerIconType.Player:
				return string.Format("{0}{1}",Link,url);
			case PlayerIconType.FbPlayer:
			case PlayerIconType.FbdownLoad:
				return url;
			default:
				return string.Empty;
			}
		}

		/// <summary>
		/// Returns a new list instead of changing the one passed in.
		/// </summary>
		public List<PlayerIconController> GetCleanList(List<PlayerIconController> t)
		{
			List<PlayerIconController> res=new List<PlayerIconController>();
			foreach(var i in t)
			{
				if(!i.IsClear)
				{
					res.Add(i);
				}
			}
			return res;
		}

		public bool CheckDownLoad(string url)
		{
			if(downloadDic.ContainsKey(url))
			{
				downloadDic[url]+=1;
				if(downloadDic[url]>MAX_DOWNLOAD_TIMES)
				{
					return false;
				}
			}
			else 
			{
				downloadDic.Add(url,1);
			}
			return true;
		}

		/// <summary>
		/// Applies curIconStr locally before telling the server, and passes no reply callback.
		/// </summary>
		public void OnSetIcon()
		{
			PlayerInfo.GetInstance().SetIcon(curIconStr);
			SetMyIconCommand(curIconStr,null);
		}

		/// <summary>
		/// Sends ON_UPDATE_USER_ICON without blocking, with gpId, sign and icon fields; onSucess is
		/// handed to the command as its callback.
		/// </summary>
		public void SetMyIconCommand(string iconStr,SystemDelegate.NetDelegate onSucess){
			SocketNetCommand command = new SocketNetCommand ((short)NetProtocol.ON_UPDATE_USER_ICON, onSucess,null);
			command.AddField("gpId", PlayerInfo.GetInstance().GetGpId());
			command.AddField("sign", PlayerInfo.GetInstance().GetSign());
			command.AddField("icon", iconStr );
			command.SetIsBlock(false);
			SocketManager.GetInstance().Send (command);
		}
	}
}
