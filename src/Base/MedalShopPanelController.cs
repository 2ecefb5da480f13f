/*
 * Medal shop window. It shows the player's count of item 100005, lays out shop entries six per
 * page, and forwards buy and manual refresh requests to MedalManager after checking the player can
 * pay. Create instantiates the prefab and calls Init, which builds the pages and subscribes
 * OnRefresh to the data's onChange, so each change rebuilds every cell. The constructor wires the
 * top bar, the refresh and arrow buttons, and KnapsackManager's changeNumEvent to keep the counter
 * current. OnDestroy removes both subscriptions and fires onDestroy at most once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Base
{
	public class MedalShopPanelController : LMonoBehaviour {
		private const string GUI_PATH = "MedalShopPanel";
		public event EventNotificationCenter.Callback onDestroy;
		private MedalData shopData;
		private UITable topTable;
		private UILabel countLabel;
		private UIGrid infoGrid;
		private GameObject containerItem;
		private int page;
		private UIButton leftBtn,rightBtn;

		private List<GameObject> pageList = new List<GameObject>();

		public MedalShopPanelController (LSharpBehavior behavior) : base(behavior)
		{
			mBehavior.GetLabel ("Title").text = LanguageTool.GetText (LanguageCityhallKeys.cityhall_medal_title);
			topTable = mBehavior.GetTabel ("Info_Top_Table");
			countLabel = mBehavior.GetLabel ("Info_Top_Count");
			infoGrid = mBehavior.GetGrid ("Info_Grid");
			UISprite sp = mBehavior.GetSprite ("Info_Top_Spr");
			sp.spriteName = GlobalFormat.KnapsackItemFormat (100005);
			sp.MakePixelPerfect ();
			// Called directly so the counter shows a value before any change event arrives.
			OnChange (100005);
			topTable.Reposition ();	
			containerItem = mBehavior.GetCtrl ("Info_ContainerItem");

			UILabel nowLabel = mBehavior.GetLabel ("Info_Top_Now");
			nowLabel.text = LanguageTool.GetText (LanguageCityhallKeys.cityhall_now_point);
			nowLabel.effectColor = ColorUtil.ColorFactory (ColorType.BlueOutline);

			UILabel label = mBehavior.GetLabel ("Info_Top_Refresh_Label");
			label.text = LanguageTool.GetText (LanguageCityhallKeys.cityhall_refresh);
			UIHelper.SetYellowBtnLabel (label);
			EventDelegate.Add (mBehavior.GetBtn ("Info_Top_Refresh_Btn").onClick, OnRefreshClick);
			leftBtn = mBehavior.GetBtn ("Info_Btn_L");
			rightBtn = mBehavior.GetBtn ("Info_Btn_R");
			EventDelegate.Add (leftBtn.onClick, LastPage);
			EventDelegate.Add (rightBtn.onClick, NextPage);
			// pageList is still empty here, so both arrows start hidden until Init builds the
			// pages.
			RefreshBtnState ();

			KnapsackManager.Instance.changeNumEvent += OnChange;
		}

		public static MedalShopPanelController Create(MedalData data)
		{
			GameObject go = AssetBundleLoad.Instance.CreateGameObject (GUI_PATH);
			MedalShopPanelController controller = LSharpHelper.GetLSharp<MedalShopPanelController> (go); 
			controller.Init (data);
			return controller;
		}

		private void Init(MedalData data)
		{
			page = 0;
			shopData = data;
			OnRefresh ();
			// Subscribing after the first build means later data changes rebuild the grid.
			shopData.onChange += OnRefresh;
		}

		private void OnRefresh()
		{
			if (shopData != null) {
				pageList.Clear ();
				// A rebuild destroys all previous page containers and cells before new ones are
				// added.
				NGUITools.DestroyChildren (infoGrid.transform);
				int i = 0;
				GameObject go = null;
				UIGrid grid = null;
				bool isUnlock = false;
				foreach (MedalData.ShopData data in shopData.ShopList) {
					// A new page container starts at every sixth entry. For 14 unlocked entries,
					// containers start at i = 0, 6 and 12, giving pages of 6, 6 and 2.
					if (i==0||(i%6)==0) {
						go = NGUITools.AddChild (infoGrid.gameObject, containerItem);
						go.SetActive (true);
						grid = go.GetComponentInChildren<UIGrid> ();
						pageList.Add (go);
					}
					// At the first locked entry, the unlock-level text is written to the current
					// page's grid label and the loop stops. Entries after it are not shown, and if
					// that entry falls on a page boundary, the new page holds only this text.
					isUnlock = shopData.Unlock (data);
					if (isUnlock) {
						MedalShopItem item = MedalShopItem.Create (grid.gameObject, data, isUnlock);
						item.onClick = OnShopItemClick;
						grid.Reposition ();
					} else {
						grid.gameObject.GetComponent<UILabel> ().text = LanguageTool.GetText ("medal_unlock",MedalManager.Instance.UnlockLevel);
						break;
					}
					i++;
				}
				// The current page index is kept across a rebuild. If the new list has fewer
				// pages, page is moved back to the last page.
				if (page > pageList.Count - 1)
					page = Math.Max (0, pageList.Count - 1);
				infoGrid.Reposition ();
				RefreshBtnState ();
			}

		}

		private void OnShopItemClick(int id)
		{
			// Clicks for ids the data does not hold are ignored.
			if (shopData != null && shopData.HasShopData (id)) {
				// The price must be covered by the player's stock of item 100005; otherwise a
				// not-enough-points tip appears.
				bool b = KnapsackManager.Instance.IsItemEnough (KnapsackItem.Create (100005, shopData.GetData (id).Price));
				if (b) {
					SendBuyGoods (id);
				} else {
					WeakTipController.Create (LanguageTool.GetText (LanguageCityhallKeys.cityhall_not_enough_point));
				}
			}
		}

		private void SendBuyGoods(int id)
		{
			// The request is sent only when the warehouse has room for the item. The sound plays
			// when the request is sent, before any reply.
			if (WarehouseManager.Instance.CheckSpace (shopData.GetData(id).Item, true)) {
				MedalManager.Instance.SendBuyGoods (id);
				AudioManager.Instance.PlaySound ("business",null,false);
			}
		}

		private void OnRefreshClick()
		{
			// The cost is read when the button is clicked and captured in the confirm callback,
			// which checks it against the stock again on confirmation.
			int num = shopData.GetCostPoint ();
			ConfirmDlg.CreateConfirm (delegate(GameObject go) {
				SendManualRefresh (num);
			}, null, LanguageTool.GetText (LanguageCityhallKeys.cityhall_refresh_tip,num));
		}

		private void OnChange(int type)
		{
			// Only changes to item 100005 update the counter; other item types are ignored.
			if (type == 100005) {
				countLabel.text = KnapsackManager.Instance.GetItemNum(100005)+"";
			}
		}

		private void SendManualRefresh(int num)
		{
			bool b = KnapsackManager.Instance.IsItemEnough (KnapsackItem.Create (100005, num));
			if (b) {
				MedalManager.Instance.SendManualRefresh ();
			} else {
				WeakTipController.Create (LanguageTool.GetText (LanguageCityhallKeys.cityhall_not_enough_point));
			}
		}

		private void LastPage()
		{
			// The page index is clamped at the first page, so the left arrow never moves below 0.
			--page;
			if (page < 0)
				page = 0;
			SwitchPage ();
		}

		private void NextPage()
		{
			++page;
			if (page >= pageList.Count)
				page = pageList.Count - 1;
			SwitchPage ();
		}

		private void SwitchPage()
		{
			// Moving to a page goes through the page container's UICenterOnClick, so the scroll
			// view centers on it.
			pageList [page].GetComponent<UICenterOnClick> ().OnClick ();
			RefreshBtnState ();
		}

		private void RefreshBtnState()
		{
			// The left arrow shows only after the first page and the right arrow only before the
			// last, so with one page both are hidden.
			leftBtn.gameObject.SetActive (page > 0);
			rightBtn.gameObject.SetActive (page < pageList.Count - 1);
		}

		public override void OnDestroy ()
		{
			base.OnDestroy ();
			KnapsackManager.Instance.changeNumEvent -= OnChange;
			shopData.onChange -= OnRefresh;
			if (onDestroy != null) {
				onDestroy ();
				onDestroy = null;
			}
		}
	}
}
