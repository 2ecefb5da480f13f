/*
 * Shows one shared tooltip panel next to an anchor object, describing a building, a resource or a
 * free-form item. The static entry points build the text or look up a config, then forward to
 * instance methods on a panel that is created on first use. Each instance method points the
 * FollowTarget at the anchor and fills the title and some of the content, time, cost and store
 * sections. It then repositions the table. The section setters only switch sections on, so Hide,
 * through Reset, is what returns them to the hidden state between uses.
 */
using UnityEngine;
using SystemObject = System.Object;
using Basic;

namespace Base
{
	public partial class ItemDetailController : LMonoBehaviour
	{
		const string GUI_PATH = "ItemDetail";
		/// <summary>
		/// The single shared panel; OnDestroy clears it so the next access to Instance loads a
		/// fresh one.
		/// </summary>
		static ItemDetailController mInstance;

		FollowTarget follow;
		UIPanel panel;

		public ItemDetailController(LSharpBehavior behavior) : base(behavior)
		{
			follow = behavior.GetComponent<FollowTarget>();
			panel = base.mBehavior.GetComponent<UIPanel>();
			InitCom();
			UIManager.GetInstance().CreateTopLayer(panel.transform);
		}

		/// <summary>
		/// Loads the panel asset on first use or after the old panel was destroyed, so reading this
		/// property, even from Hide, can create the panel.
		/// </summary>
		static ItemDetailController Instance{
			get
			{
				if(mInstance == null)
				{
					var obj = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
					mInstance = LSharpHelper.GetLSharp<ItemDetailController>(obj);
				}

				return mInstance;
			}
		}

		public static void ShowBuildDetail(GameObject anchor,int performId)
		{
			var buildConfig = BuildingManager.Instance.GetBuildingConfigByID(performId);
			var title = buildConfig.Name;
			var content = GlobalFormat.BuildingDetail(performId);
			// Only one extra line is added: a positive Environment wins, and Develop is shown only
			// when Environment is zero or less. For example, Environment 0 and Develop 3 appends
			// the building_env_del text filled with 3.
			if(buildConfig.Environment > 0){
				content = string.Format("{0}\n{1}",content,string.Format(LanguageTool.GetText("building_env_add"),buildConfig.Environment));
			}else if(buildConfig.Develop > 0) {
				content = string.Format("{0}\n{1}",content,string.Format(LanguageTool.GetText("building_env_del"),buildConfig.Develop));
			}
			Instance.ShowBuild(anchor,title,content);
		}
		
		public static void ShowResDetail(GameObject anchor,int resId,ItemDetailType detailType)
		{
			var config = ResourcesManager.Instance.GetResourcesConfigById(resId);
			Instance.Show(anchor, config,detailType);
		}

		/// <summary>
		/// Describes a resource by id alone, appending both warehouse notes in the second colour
		/// after the description.
		/// </summary>
		public static void ShowVirtualRes(GameObject anchor,int resId)
		{
			Instance.Show(anchor,resId);
		}

		public static void ShowVirtualRes(GameObject anchor,string resName,string resDetail)
		{
			Instance.Show(anchor,resName,resDetail);
		}

		public override void OnDestroy()
		{
			mInstance = null;
			base.OnDestroy();
		}

		#region Show
		void ShowBuild(GameObject anchor,string title, string content)
		{
			SetAnchor(anchor);
			titleLabel.text = title;
			SetContent(content);
			table.Reposition();
		}

		void Show(GameObject anchor,int resId)
		{
			SetAnchor(anchor);
			titleLabel.text = GlobalFormat.KnapsackItemName(resId);
			SetContent(GlobalFormat.VirtualResourcesDesc(resId),LanguageTool.GetText(LanguageWarehouseKeys.warehouse_not_take_up) + LanguageTool.GetText(LanguageWarehouseKeys.warehouse_not_sell));
			table.Reposition();
		}

		void Show(GameObject anchor,string resName, string resDetail)
		{
			SetAnchor(anchor);
			titleLabel.text = resName;
			SetContent(resDetail);
			table.Reposition();
		}

		/// <summary>
		/// Res, Order, Factory and Warehouse each get their own layout; Reward and any other value
		/// fall through to ShowReward.
		/// </summary>
		void Show(GameObject anchor,ResourcesConfig config,ItemDetailType detailType)
		{
			if(detailType == ItemDetailType.Res)
			{
				ShowRes(anchor,config);
			}
			else if(detailType == ItemDetailType.Order)
			{
				ShowOrder(anchor,config);
			}
			else if(detailType == ItemDetailType.Factory)
			{
				ShowFactory(anchor,config);
			}
			else if(detailType == ItemDetailType.Warehouse)
			{
				ShowWarehouse(anchor,config);
			}
			else
			{
				ShowReward(anchor,config);
			}
		}

		void ShowRes(GameObject anchor,ResourcesConfig config)
		{
			SetAnchor(anchor);
			titleLabel.text = config.Name;
			// A locked resource shows only the unlock text; an unlocked one shows no description,
			// only the time, cost and store rows.
			var isOpen = config.OpenLevel <= PlayerLevelManager.Instance.GetCurrentLevel();
			var isSeed = ResourcesManager.Instance.IsSeed(config.Id);
			if(isOpen)
			{
				if(isSeed)
				{
					SetTime(config.ProduceTime);
					// The cost rows are skipped when the cost list contains the resource itself.
					if(config.Cost.GetItem(config.Id) == null)
					{
						SetCostRes(config.Cost);
					}
				}
				SetStoreNum(config.WarehouseId,KnapsackManager.Instance.GetItemNum(config.Id));
			}
			else
			{
				SetContent(GlobalFormat.ResourcesUnlockDetail(config.OpenLevel));
			}
			table.Reposition();
		}

		void ShowOrder(GameObject anchor,ResourcesConfig config)
		{
			SetAnchor(anchor);
			titleLabel.text = config.Name;
			var isOpen = config.OpenLevel <= PlayerLevelManager.Instance.GetCurrentLevel();
			if(isOpen)
			{
				SetContent(GlobalFormat.ResourcesDesc(config.Id));
				SetStoreNum(config.WarehouseId,KnapsackManager.Instance.GetItemNum(config.Id));
			}
			else
			{
				SetContent(GlobalFormat.ResourcesUnlockDetail(config.OpenLevel));
			}
			table.Reposition();
		}

		void ShowFactory(GameObject anchor,ResourcesConfig config)
		{
			SetAnchor(anchor);
			titleLabel.text = config.Name;
			var isOpen = config.OpenLevel <= PlayerLevelManager.Instance.GetCurrentLevel();
			if(isOpen)
			{
				SetTime(config.ProduceTime);
				SetStoreNum(config.WarehouseId,KnapsackManager.Instance.GetItemNum(config.Id));
			}
			else
			{
				SetContent(GlobalFormat.ResourcesUnlockDetail(config.OpenLevel));
			}
			table.Reposition();
		}

		void ShowWarehouse(GameObject anchor,ResourcesConfig config)
		{
			SetAnchor(anchor);
			titleLabel.text = config.Name;
			var isOpen = config.OpenLevel <= PlayerLevelManager.Instance.GetCurrentLevel();
			if(isOpen)
			{
				if(!config.IsCanStore && !config.IsCanSale)
				{
					SetContent(GlobalFormat.ResourcesDesc(config.Id),LanguageTool.GetText(LanguageWarehouseKeys.warehouse_not_take_up) + LanguageTool.GetText(LanguageWarehouseKeys.warehouse_not_sell));
				}
				else if(!config.IsCanSale)
				{
					SetContent(GlobalFormat.ResourcesDesc(config.Id),LanguageTool.GetText(LanguageWarehouseKeys.warehouse_not_sell));
				}
				else if(!config.IsCanStore)
				{
					SetContent(GlobalFormat.ResourcesDesc(config.Id),LanguageTool.GetText(LanguageWarehouseKeys.warehouse_not_take_up));
				}
				else
				{
					SetContent(GlobalFormat.ResourcesDesc(config.Id));
				}
			}
			else
			{
				SetContent(GlobalFormat.ResourcesUnlockDetail(config.OpenLevel));
			}
			table.Reposition();
		}

		void ShowReward(GameObject anchor,ResourcesConfig config)
		{
			SetAnchor(anchor);
			titleLabel.text = config.Name;
			var isOpen = config.OpenLevel <= PlayerLevelManager.Instance.GetCurrentLevel();
			if(isOpen)
			{
				SetContent(GlobalFormat.ResourcesDesc(config.Id));
			}
			else
			{
				SetContent(GlobalFormat.ResourcesUnlockDetail(config.OpenLevel));
			}
			table.Reposition();
		}

		/// <summary>
		/// With a null anchor the panel is neither activated nor retargeted, although the caller
		/// still fills its labels.
		/// </summary>
		void SetAnchor(GameObject anchor)
		{
			if (anchor != null)
			{
				gameObject.SetActive(true);
				follow.Target = anchor.transform;
			}
		}

		void SetTime(int time)
		{
			// A time of zero or less hides the time row and leaves the old label text in place.
			timeObj.gameObject.SetActive(time>0);
			if(time>0) timeLabel.text = Timer.GetFormatCostTime(time);
		}

		void SetContent(string text)
		{
			contentLabel.enabled = true;
			contentLabel.text = string.Format("{0}{1}[-]",ColorUtil.ColorToString(ColorUtil.ColorFactory(ColorType.Brown)),text);
			// A label taller than one line (font size plus line spacing) is left aligned, and a
			// single line is centred; for example, font 20 and spacing 4 give a limit of 24.
			contentLabel.alignment = contentLabel.height > contentLabel.fontSize + contentLabel.spacingY ? NGUIText.Alignment.Left : NGUIText.Alignment.Center;
		}

		void SetContent(string text0,string text1)
		{
			contentLabel.enabled = true;
			// The first text is wrapped in brown and the second in the colour string read from the
			// blueColor config value, and each is closed with NGUI's [-] tag.
			contentLabel.text = string.Format("{0}{1}[-][{2}]{3}[-]",ColorUtil.ColorToString(ColorUtil.ColorFactory(ColorType.Brown)),text0,GameConfigValuesManager.Instance.GetStrValue("blueColor"),text1);
			contentLabel.alignment = contentLabel.height > contentLabel.fontSize + contentLabel.spacingY ? NGUIText.Alignment.Left : NGUIText.Alignment.Center;
		}

		void SetCostRes(CostInfo costInfo)
		{
			costObj.gameObject.SetActive(true);
			GameObject obj;
			KnapsackItemController utilBase;
			// Adds one cloned row per cost item under resTable; the rows stay until Reset destroys
			// them.
			for(int i = 0,max = costInfo.GetItems().Count;i < max;i ++)
			{
				obj = NGUITools.AddChild(resTable.gameObject,resObj);
				obj.SetActive(true);
				utilBase = LSharpHelper.GetLSharp<KnapsackItemController>(obj);
				utilBase.format = "X{0}";
				utilBase.normalColor = ColorType.Brown;
				utilBase.Refresh(costInfo.GetItems()[i],false);
				// Items the backpack does not hold in sufficient number get a red outline on their
				// count.
				if(!KnapsackManager.Instance.IsItemEnough(costInfo.GetItems()[i]))
				{
					UIHelper.FullStatus(utilBase.numTxt,ColorType.RedOutline);
				}
			}
			resTable.Reposition();
		}

		void SetStoreNum(int warehouseId,int count)
		{
			// The warehouse id doubles as the sprite name, and the sprite is fitted into 40 by 40.
			storeSpr.spriteName = warehouseId.ToString();
			UIHelper.AdaptiveSprite(storeSpr,40,40);
			storeObj.gameObject.SetActive(true);
			storeNumLabel.text = count.ToString();
		}

		/// <summary>
		/// Hides the panel and every optional section and removes the cost rows; InitCom also runs
		/// this once at creation.
		/// </summary>
		void Reset()
		{
			gameObject.SetActive(false);
			contentLabel.enabled = false;
			timeObj.gameObject.SetActive(false);
			NGUITools.DestroyChildren(resTable.transform);
			costObj.gameObject.SetActive(false);
			storeObj.gameObject.SetActive(false);
		}

		public static void Hide(){
			if(Instance != null){
				Instance.Reset();
			}
		}

		public enum ItemDetailType
		{
			Res,
			Order,
			Warehouse,
			Factory,
			Reward
		}

		#endregion
	}
}
