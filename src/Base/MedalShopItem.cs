/*
 * One product cell in the medal shop, filled from a MedalData.ShopData entry. Create instantiates
 * the prefab under a parent and calls Refresh, which sets the icon, count, name and price and
 * picks the enabled or disabled look. A click passes the entry's ID to the onClick callback set by
 * the owner. The entry's onBuy event, hooked here, redraws the cell as disabled and plays a reward
 * tween, and OnDestroy unhooks it.
 */
using UnityEngine;

namespace Base
{
	/// <summary>
	/// 商品Item
	/// </summary>
	public class MedalShopItem : LMonoBehaviour
	{
		private const string GUI_PATH = "MedalShopItem";
		public EventNotificationCenter.Callback<int> onClick;
		private UISprite resSpr;
		private UILabel  resNum;
		private UILabel  nameLable;
		private GameObject normalObj;
		private GameObject disableObj;
		private UIButton btn;
		private MedalData.ShopData shopData;

		public MedalShopItem (LSharpBehavior behavior) : base(behavior)
		{
			resSpr = mBehavior.GetSprite ("ResSpr");
			resNum = mBehavior.GetLabel ("ResLabel");
			normalObj = mBehavior.GetCtrl ("Normal");
			disableObj = mBehavior.GetCtrl ("Disable");
			btn = mBehavior.GetComponent<UIButton> ();
			EventDelegate.Add (btn.onClick, OnClick);
		}

		public static MedalShopItem Create(GameObject parent,MedalData.ShopData data,bool state)
		{
			GameObject go = AssetBundleLoad.Instance.CreateGameObject (GUI_PATH);
			UIHelper.ResetTransform (go, parent, true);
			MedalShopItem item = LSharpHelper.GetLSharp<MedalShopItem> (go); 
			item.Refresh (data, state);
			return item;
		}

		private void Refresh(MedalData.ShopData data,bool state)
		{
			shopData = data;
			// A cell is active only when the caller allows it and the item is not bought yet. For
			// example, state true with IsBuy true still gives the disabled look.
			state = state&&!data.IsBuy;
			int itemType = data.Item.GetItemType ();
			resSpr.spriteName = GlobalFormat.KnapsackItemFormat (itemType);
			resNum.text = string.Format ("X{0}",data.Item.GetNum());

			normalObj.SetActive (state);
			disableObj.SetActive (!state);
			btn.isEnabled = state;
			// The prefab has parallel Normal and Disable children. s becomes "Normal{0}" or
			// "Disable{0}", which produces names such as "NormalName" or "DisableCostLabel", so
			// only the visible branch gets its text.
			string s = state ? "Normal" : "Disable";
			s += "{0}";
			nameLable = mBehavior.GetLabel (string.Format (s,"Name"));
			nameLable.text = GlobalFormat.KnapsackItemName (itemType);
			if (data.IsBuy)
				nameLable.text += string.Format("({0})",LanguageTool.GetText (LanguageCityhallKeys.cityhall_already_exchange));
			UISprite medalSpr = mBehavior.GetSprite (string.Format (s,"CostSpr"));
			// The price icon uses item type 100005, the same currency the panel checks before
			// buying.
			medalSpr.spriteName = GlobalFormat.KnapsackItemFormat (100005);
			mBehavior.GetLabel (string.Format (s,"CostLabel")).text = data.Price+"";

			// Refresh runs again from OnBuy, and this guard keeps OnBuy from being added a second
			// time.
			if (data.onBuy == null)
				data.onBuy += OnBuy;
		}

		private void OnBuy(KnapsackItem item)
		{
			// After a purchase the cell is redrawn with state false, so it turns disabled and its
			// name gains the already-exchanged suffix.
			Refresh (shopData, false);
			TweenPanelController.Instance.Init (RuleInfo<RewardInfo>.Create (item), transform, null);
		}

		private void OnClick()
		{
			if (onClick != null)
				onClick (shopData.ID);
		}

		public override void OnDestroy ()
		{
			base.OnDestroy ();
			shopData.onBuy -= OnBuy;
		}
	}
}
