/*
 * Singleton that owns the medal shop's MedalData and its server requests. The constructor listens
 * for three events. fetch_player_info builds MedalData from shopInfo, across_day asks the server
 * for current shop state, and Manager_Clear removes the listeners and drops Instance. Opening the
 * panel, buying and manual refresh send socket commands whose callbacks update the same MedalData
 * object that the panel is given. medalData is only assigned in LoadNetInfo, so the other members
 * depend on fetch_player_info having arrived first.
 */
using UnityEngine;
using System;

namespace Base
{
	public class MedalManager : LMonoBehaviour
	{
		public static MedalManager Instance;
		private MedalData medalData;
		/// <summary>
		/// -1 means not read yet. UnlockLevel fills it from the config on first access and reuses
		/// it afterwards.
		/// </summary>
		private int unlockLevel = -1;

		public MedalManager (LSharpBehavior behavior) : base(behavior)
		{
			Instance = this;

			EventNotificationCenter.GetInstance ().AddListener<JsonValue> ("fetch_player_info", LoadNetInfo);
			EventNotificationCenter.GetInstance ().AddListener ("across_day", OnAcrossDay);
			EventNotificationCenter.GetInstance ().AddListener ("Manager_Clear", Clear);
		}

		public bool Unlock {
			get {
				return PlayerLevelManager.Instance.currentLevel >= UnlockLevel;
			}
		}

		public int UnlockLevel {
			get {
				if (unlockLevel < 0)
					unlockLevel = GameConfigValuesManager.Instance.GetIntValue ("MedalUnlockLevel");
				return unlockLevel;
			}
		}

		/// <summary>
		/// 游戏一开始就拉取勋章信息，fetch_player_info获取
		/// </summary>
		/// <param name="json">Json.</param>
		private void LoadNetInfo(JsonValue json)
		{
			BJDebug.LogCG (this, JsonUtility.ToString(json.Get ("shopInfo")));
			medalData = new MedalData (json.Get ("shopInfo"));
		}
		/// <summary>
		/// 跨日事件
		/// </summary>
		private void OnAcrossDay()
		{
			SendUpdateShopData ();
		}
		/// <summary>
		/// 打开勋章商店
		/// </summary>
		public void OpenMedalPanel()
		{
			// An empty list triggers a server refresh. The panel is still created right away with
			// the current data and does not wait for the reply.
			if (medalData.ShopList.Count <= 0)
				SendUpdateShopData ();
			MedalShopPanelController.Create (medalData);
		}

		/// <summary>
		/// 更新商品状态
		/// </summary>
		private void SendUpdateShopData()
		{
			SocketNetCommand command = new SocketNetCommand (21458, (JsonValue json)=>{
				// The automatic refresh passes false to Refresh, and the manual refresh in
				// RefreshSuccess passes true.
				medalData.Refresh(json,false);
			}, null);
			SocketManager.GetInstance ().Send (command);
		}

		/// <summary>
		/// 买东西
		/// </summary>
		/// <param name="id">Identifier.</param>
		public void SendBuyGoods(int id)
		{
			SocketNetCommand command = new SocketNetCommand (21459, (JsonValue json)=>{
				medalData.BuySuccess(id,json);
			}, null);
			command.AddField ("id", id);
			// Purchases go through SocketDelayManager.SendDelay, while the other requests here use
			// SocketManager directly.
			SocketDelayManager.Instance.SendDelay (command, false);
		}

		/// <summary>
		/// 手动刷新
		/// </summary>
		public void SendManualRefresh()
		{
			SocketNetCommand command = new SocketNetCommand (21460, RefreshSuccess, null);
			SocketManager.GetInstance ().Send (command);
		}

		/// <summary>
		/// 手动刷新成功回调
		/// </summary>
		/// <param name="json">Json.</param>
		private void RefreshSuccess(JsonValue json)
		{
			// The manual refresh reply goes to RewardManager.ProcessCurrency before the shop data
			// is refreshed from it.
			RewardManager.Instance.ProcessCurrency (json, null, null);
			medalData.Refresh (json, true);
		}

		private void Clear()
		{
			Instance = null;

			EventNotificationCenter.GetInstance ().RemoveListener<JsonValue> ("fetch_player_info", LoadNetInfo);
			EventNotificationCenter.GetInstance ().RemoveListener ("across_day", OnAcrossDay);
			EventNotificationCenter.GetInstance ().RemoveListener ("Manager_Clear", Clear);
		}
	}
}
