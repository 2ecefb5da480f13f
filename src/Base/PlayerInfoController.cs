/*
 * Builds the player info panel. The constructor finds widgets by name, localizes labels, wires
 * buttons and then fills the data through Set and SetExpFlag. The panel switches between three
 * child views (info, settings and language) by toggling their active state, and the close button
 * first returns to info before it ends the panel. Experience values come from PlayerLevelManager
 * thresholds and KnapsackManager's total experience. SetExpFlag computes marker positions on the
 * bar, and ExpGrid draws them through OnInitializeExpItem. The Facebook button label follows login
 * state through two listeners that OnDestroy removes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Base
{
	public class PlayerInfoController : LMonoBehaviour
	{
		public static PlayerInfoController Instance;

		const string GUI_PATH = "PlayerInfoPanel";

		PlayerIconController iconCtr;

		UILabel nameLabel;

		UILabel idLabel;

		UISprite shipIcon;

		GameObject infoObj;

		UILabel lvLabel;

		UILabel expLabel;

		UIProgressBar expPB;

		UILabel envLabel;

		UILabel achLabel;

		UILabel flowerLabel;

		UIButton facebookBtn;

		UILabel facebookLabel;

		GameObject settingObj;

		GameObject LanguageObj;

		/// <summary>
		/// Pixel offsets along the experience bar, one per reward marker, indexed by grid item.
		/// </summary>
		List<float> PosList = new List<float>();

		GameObject ExpBtn;

		UIGridEx ExpGrid;

		public PlayerInfoController(LSharpBehavior behavior) : base(behavior)
		{
			Instance = this;
			iconCtr = PlayerIconController.Create(mBehavior.GetCtrl("Icon_Point"), null);
			nameLabel = mBehavior.GetLabel("Name_Label");
			UIHelper.SetDarkGreenLabel(nameLabel);
			idLabel = mBehavior.GetLabel("ID_Label");
			UIHelper.SetDarkGreenLabel(idLabel);
			shipIcon = mBehavior.GetSprite("Ship_Icon");
			infoObj = mBehavior.GetCtrl("Info");

			lvLabel = mBehavior.GetLabel("Level_Label");
			expLabel = mBehavior.GetLabel("Exp");
			expPB = mBehavior.GetCtrl("Exp").GetComponent<UIProgressBar>();
			envLabel = mBehavior.GetLabel("Env_Label");
			UIHelper.SetBrownLabel(envLabel);
			achLabel = mBehavior.GetLabel("Ach_Label");
			UIHelper.SetBrownLabel(achLabel);
			flowerLabel = mBehavior.GetLabel("Flower_Label");
			UIHelper.SetBrownLabel(flowerLabel);
			ExpGrid = mBehavior.GetChildComponent<UIGridEx>("ExpGrid");
			// The callback is assigned here, before SetExpFlag resizes the grid at the end of the
			// constructor.
			ExpGrid.onInitializeItem = OnInitializeExpItem;

			EventDelegate.Add(mBehavior.GetBtn("CloseBtn").onClick, OnCloseClick);
			settingObj = mBehavior.GetCtrl("Setting");
			LanguageObj = mBehavior.GetCtrl("Language");
			ExpBtn = mBehavior.GetCtrl("ExpBtn");
			UILabel idTitleLabel = mBehavior.GetLabel("ID");
			idTitleLabel.text = LanguageTool.GetText("player_info_id");
			UIHelper.SetBrownLabel(idTitleLabel);
			UILabel btnLabel = mBehavior.GetLabel("SystemSettingBtn_Label");
			btnLabel.text = LanguageTool.GetText("system_setting");
			UIHelper.SetYellowBtnLabel(btnLabel);
			btnLabel = mBehavior.GetLabel("LanguageBtn_Label");
			btnLabel.text = LanguageTool.GetText("language_select_btn");
			UIHelper.SetYellowBtnLabel(btnLabel);
			UILabel shipLabel = mBehavior.GetLabel("Ship_Label");
			shipLabel.text = LanguageTool.GetText("player_info_click_ship");
			UIHelper.SetBrownLabel(shipLabel);
			UILabel thumbLabel = mBehavior.GetLabel("ThumbUpBtn_Label");
			thumbLabel.text = LanguageTool.GetText("facebook_thumb_up");
			UIHelper.SetGreenBtnLabel(thumbLabel);

			GameObject iconSettingObj = mBehavior.GetCtrl("IconSetting");
			GameObject iconObj = mBehavior.GetCtrl("Icon_Point");
			// The icon itself and the IconSetting button both open PlayerIconBtnController at
			// their own position, with an empty callback.
			EventDelegate.Add(iconSettingObj.GetComponent<UIButton>().onClick, () =>
			{
				PlayerIconBtnController.Create(iconSettingObj.transform.position, () =>
				{
					
				});
			});
			EventDelegate.Add(iconObj.GetComponent<UIButton>().onClick, () =>
			{
				PlayerIconBtnController.Create(iconObj.transform.position, () =>
				{

				});
			});
			// Settings hides only the info view. The language button below hides both other views.
			EventDelegate.Add(mBehavior.GetBtn("SystemSettingBtn").onClick, () =>
			{
				infoObj.SetActive(false);
				settingObj.SetActive(true);
			});
			EventDelegate.Add(mBehavior.GetBtn("LanguageBtn").onClick, () =>
			{
				infoObj.SetActive(false);
				settingObj.SetActive(false);
				LanguageObj.SetActive(true);
			});
			EventDelegate.Add(mBehavior.GetBtn("Ship").onClick, WorldShipController.Create);
			EventDelegate.Add(ExpBtn.GetComponent<UIButton>().onClick, OnExpBtnClick);

			facebookBtn = mBehavior.GetBtn("FacebookBtn");
			facebookLabel = mBehavior.GetLabel("FacebookBtn_Label");
			EventDelegate.Add(facebookBtn.onClick, OnFacebookBtnClick);
			EventDelegate.Add(mBehavior.GetBtn("ThumbUpBtn").onClick, OnThumbUpClick);
			// Called once now so the label matches the current login state before any login or
			// logout event arrives.
			RefreshFacebookItem();
			EventNotificationCenter.GetInstance().AddListener("facebook_login", RefreshFacebookItem);
			EventNotificationCenter.GetInstance().AddListener("facebook_logout", RefreshFacebookItem);
			Set();
			SetExpFlag();
		}

		/// <summary>
		/// Only instantiates the prefab named by GUI_PATH and does no setup of its own.
		/// </summary>
		public static void Create()
		{
			AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
		}

		void OnFacebookBtnClick()
		{
			if (MobileSDK.IsFbLoggedIn())
			{
				MobileSDK.FbLogout();
			}
			else
			{
				MobileSDK.FbLogin();
			}
		}

		void OnThumbUpClick()
		{
			MobileSDK.GoURL("https://www.facebook.com/ExampleGamePage/");
		}

		/// <summary>
		/// When logged out, the label shows the FacebookLinkReward config value; when logged in, it
		/// shows the logout text.
		/// </summary>
		void RefreshFacebookItem()
		{
			if (!MobileSDK.IsFbLoggedIn())
			{
				int freeNum = GameConfigValuesManager.Instance.GetIntValue("FacebookLinkReward");
				facebookLabel.text = LanguageTool.GetText("facebook_link_get", freeNum);
			}
			else
			{
				facebookLabel.text = LanguageTool.GetText("facebook_logout");
			}
		}

		/// <summary>
		/// The index matches PosList because SetExpFlag sizes the grid to PosList.Count.
		/// </summary>
		void OnInitializeExpItem(GameObject obj, int index)
		{
			LSharpHelper.GetLSharp<ExpFlagItem>(obj).SetValue(PosList[index]);
		}

		/// <summary>
		/// Experience is shown relative to the current level's threshold. For example, with
		/// thresholds 100 and 250 and a total of 160, the label reads "60/150" and the bar is at
		/// 0.4.
		/// </summary>
		void Set()
		{
			nameLabel.text = PlayerInfo.GetInstance().GetName();
			idLabel.text = PlayerInfo.GetInstance().GetGpId();
			int lv = PlayerLevelManager.Instance.GetCurrentLevel();
			lvLabel.text = lv.ToString();
			int baseExp = PlayerLevelManager.Instance.GetExpByLevel(lv);
			// At the top level no next threshold is read; the label shows the localized max text
			// and the bar is full.
			if (lv == PlayerLevelManager.Instance.MAX_LEVEL)
			{
				expLabel.text = LanguageManager.GetInstance().GetText("progressbar_max");
				expPB.value = 1;
			}
			else
			{
				int curExp = KnapsackManager.Instance.GetExp();
				int nextExp = PlayerLevelManager.Instance.GetExpByLevel(lv + 1);
				expLabel.text = string.Format("{0}/{1}", curExp - baseExp, nextExp - baseExp);
				expPB.value = (float)(curExp - baseExp) / (nextExp - baseExp);
			}
			envLabel.text = EnvManager.Instance.EnvResult.ToString();
			achLabel.text = KnapsackManager.Instance.GetItemNum(100009).ToString();
			flowerLabel.text = KnapsackManager.Instance.GetItemNum(100011).ToString();

			iconCtr.Set(PlayerInfo.GetInstance().GetGpId(), PlayerInfo.GetInstance().GetIcon());
			RefreshShip();
		}

		/// <summary>
		/// The local scale is saved before MakePixelPerfect and restored after it, so only the
		/// sprite's size follows the new ship sprite.
		/// </summary>
		public void RefreshShip()
		{
			Vector3 temp = shipIcon.transform.localScale;
			shipIcon.spriteName = GlobalFormat.ShipSpriteName(WorldMapManager.Instance.ShipID);
			shipIcon.MakePixelPerfect();
			shipIcon.transform.localScale = temp;
		}

		/// <summary>
		/// Each reward config returned for the current experience becomes a marker placed at its
		/// fraction of the gap between this level's and the next level's thresholds. For example,
		/// width 400, thresholds 100 and 300 and a reward at 250 give 400 * (150 / 200) = 300.
		/// </summary>
		void SetExpFlag()
		{
			int curLevel = PlayerLevelManager.Instance.currentLevel;
			// Called from the constructor, so PosList is still empty and the grid is resized to no
			// markers.
			if (curLevel == PlayerLevelManager.Instance.MAX_LEVEL)
			{
				ExpGrid.Resize(PosList.Count, false, false);
				return;
			}
			var configLists = PlayerExpRewardManager.Instance.GetCurRewardList(KnapsackManager.Instance.GetExp());
			int PBWidth =expPB.backgroundWidget.width;
			int nextLevel = curLevel + 1;
			float deltaExp = PlayerLevelManager.Instance.GetPlayerLvConfigByLevel(nextLevel).Exp - PlayerLevelManager.Instance.GetPlayerLvConfigByLevel(curLevel).Exp;
			foreach (var config in configLists)
			{
				int deltaCurExp = config.Exp - PlayerLevelManager.Instance.GetPlayerLvConfigByLevel(curLevel).Exp;
				float pos = PBWidth * (deltaCurExp / deltaExp);
				PosList.Add(pos);
			}
			ExpGrid.Resize(PosList.Count, false, false);
		}

		/// <summary>
		/// Shows the first pending reward config. If there is none, it shows the next level's
		/// reward, and at the top level with none it opens nothing.
		/// </summary>
		void OnExpBtnClick()
		{
			var configLists = PlayerExpRewardManager.Instance.GetCurRewardList(KnapsackManager.Instance.GetExp());
			var reward = new RewardInfo();
			if (configLists.Count != 0)
			{
				reward = configLists[0].Reward;
			}
			else
			{
				int curLevel = PlayerLevelManager.Instance.currentLevel;
				if (curLevel == PlayerLevelManager.Instance.MAX_LEVEL)
				{
					return;
				}
				int nextLevel = curLevel = curLevel + 1;
				reward = PlayerLevelManager.Instance.GetPlayerLvConfigByLevel(nextLevel).Reward;
			}
			ExpRewardController.Create(ExpRewardType.Normal, reward);
		}

		/// <summary>
		/// Closing from the settings or language view only returns to the info view; closing from
		/// the info view ends the panel.
		/// </summary>
		void OnCloseClick()
		{
			if (settingObj.activeInHierarchy || LanguageObj.activeInHierarchy)
			{
				settingObj.SetActive(false);
				LanguageObj.SetActive(false);
				infoObj.SetActive(true);
			}
			else
			{
				mBehavior.GetComponent<UIComponent>().End();
			}
		}

		/// <summary>
		/// Removes the two login listeners added in the constructor.
		/// </summary>
		public override void OnDestroy()
		{
			base.OnDestroy();
			EventNotificationCenter.GetInstance().RemoveListener("facebook_login", RefreshFacebookItem);
			EventNotificationCenter.GetInstance().RemoveListener("facebook_logout", RefreshFacebookItem);
		}
	}
}
