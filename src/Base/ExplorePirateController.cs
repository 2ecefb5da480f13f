/*
 * A panel for sending roles to attack a pirate, together with the three cell controllers it
 * drives. The role grid lists every role building config, with usable ones first. Clicking a
 * usable role flies a copy into the first empty selection slot, and clicking a filled slot puts it
 * back. There are as many selection slots as reward items, and each entered role lights one more
 * reward cell from the left. The start button sends the chosen building IDs to the world map and,
 * on success, starts the pirate's countdown. Cell controllers reach the panel through the static
 * Instance, which the constructor sets and OnDestroy clears.
 */
using Holoville.HOTween;
using System.Collections.Generic;
using UnityEngine;
using Basic;

namespace Base
{
    public class ExplorePirateController : LMonoBehaviour
    {
		#region definition

		private const string GUI_PATH = "ExplorePiratePanel";

		private UIGridEx roleGrid;
		private UIGridEx selectRoleGrid;
		private UIGridEx rewardGrid;

		private UILabel timeLabel;

		private ExplorePirate pirate;

		/// <summary>
		/// Holds only usable roles, keyed by their building. The select and cancel lookups rely on
		/// the building having come from a usable cell.
		/// </summary>
		private Dictionary<Building, ExplorePirateRoleController> roleItemDic = new Dictionary<Building, ExplorePirateRoleController>();
		private List<ExplorePirateSelectRoleController> selectRoleItemList = new List<ExplorePirateSelectRoleController>();
		private List<BuildingConfig> roleList = new List<BuildingConfig>();
		/// <summary>
		/// Buildings in the order they were entered. Its count decides how many reward cells are
		/// lit.
		/// </summary>
		private List<Building> enterList = new List<Building>();
		/// <summary>
		/// Role clicks and slot clicks are ignored while this flag is set, which covers a selection
		/// flight.
		/// </summary>
		private bool isAnim;

		#endregion

		public static ExplorePirateController Instance { get; private set; }
		
		public ExplorePirateController(LSharpBehavior behavior) : base(behavior)
		{
			Instance = this;

			roleGrid = mBehavior.GetChildComponent<UIGridEx>("RoleGrid");
			roleGrid.Grid.sorting = UIGrid.Sorting.Custom;
			roleGrid.Grid.onCustomSort = OnCustomSortRole;
			roleGrid.onInitializeItem = OnInitializeRole;

			selectRoleGrid = mBehavior.GetChildComponent<UIGridEx>("SelectedRoleGrid");
			selectRoleGrid.onInitializeItem = OnInitializeSelectRole;
			rewardGrid = mBehavior.GetChildComponent<UIGridEx>("RewardGrid");
			rewardGrid.onInitializeItem = OnInitializeReward;

			timeLabel = mBehavior.GetLabel("Crusade_Time_Label");

			EventDelegate.Add(mBehavior.GetBtn("CrusadeBtn").onClick, OnCrusadeClick);

			UILabel tLabel = mBehavior.GetLabel("Crusade_Label");
			tLabel.text = LanguageTool.GetText(LanguageExploreKeys.explore_crusade_time);
			UIHelper.SetBlueOutlineLabel(tLabel);

			UILabel bLabel = mBehavior.GetLabel("CrusadeBtn_Label");
			bLabel.text = LanguageTool.GetText(LanguageExploreKeys.explore_start_crusade);
			UIHelper.SetYellowBtnLabel(bLabel);

			UILabel rLabel = mBehavior.GetLabel("Reward_Title");
			rLabel.text = LanguageTool.GetText(LanguageExploreKeys.get_reward);
			UIHelper.SetDarkGreenLabel(rLabel);
		}
		public static void Create(ExplorePirate pirate)
		{
            GameObject obj = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
			LSharpHelper.GetLSharp<ExplorePirateController>(obj).Init(pirate);
		}

        public override void OnDestroy()
        {
            Instance = null;
            base.OnDestroy();
        }

		/// <summary>
		/// Usable roles sort before useless ones, and each group sorts by ascending config ID. For
		/// example, usable 3 and 7 with useless 1 come out as 3, 7, 1.
		/// </summary>
		private int OnCustomSortRole(Component x, Component y)
		{
			ExplorePirateRoleController left = LSharpHelper.GetLSharp<ExplorePirateRoleController>(x.gameObject);
			ExplorePirateRoleController right = LSharpHelper.GetLSharp<ExplorePirateRoleController>(y.gameObject);

			if (left.IsUseless != right.IsUseless)
			{
				return left.IsUseless ? 1 : -1;
			}

			return left.ConfigID - right.ConfigID;
		}

		private void OnInitializeRole(GameObject obj, int index)
		{
			ExplorePirateRoleController roleCtrl = LSharpHelper.GetLSharp<ExplorePirateRoleController>(obj);
			roleCtrl.Init(roleList[index]);

			if (!roleCtrl.IsUseless)
			{
				roleItemDic.Add(roleCtrl.Build, roleCtrl);
			}
		}

		private void OnInitializeSelectRole(GameObject obj, int index)
		{
			ExplorePirateSelectRoleController ctrl = LSharpHelper.GetLSharp<ExplorePirateSelectRoleController>(obj);
			ctrl.SetEmpty();
			// The grid may run this callback again for the same cell. The check keeps each slot
			// controller in the list only once.
			if (!selectRoleItemList.Contains(ctrl))
			{
				selectRoleItemList.Add(ctrl);
			}
		}

		private void OnInitializeReward(GameObject obj, int index)
		{
			LSharpHelper.GetLSharp<PirateRewardController>(obj).Init(pirate.Info.Reward.GetItems()[index]);
		}

		public void Init(ExplorePirate pirate)
		{
			this.pirate = pirate;

			// The time shown is looked up from the pirate's config ID, not from its end time.
			timeLabel.text = string.Format("({0})", Timer.GetFormatTime(WorldMapManager.Instance.GetPirateTime(pirate.Info.ConfigID), false));

			InitRoleGrid();
			rewardGrid.Resize(this.pirate.Info.Reward.GetItems().Count, false, false);
			// The slot count equals the reward count, which is also the cap OnRoleClick applies to
			// entered roles.
			selectRoleGrid.Resize(this.pirate.Info.Reward.GetItems().Count, false, false);
		}

		private void InitRoleGrid()
		{
			roleList = BuildingManager.Instance.GetBuildingConfigsByType(BuildingType.Role);
			roleGrid.Resize(roleList.Count, false, false);
		}

		public void OnRoleClick(Building build)
		{
			if (isAnim)
			{
				return;
			}
            
			// Once every slot is filled, further clicks are dropped, so ShowSelectAnim is reached
			// only while fewer roles are entered than there are slots.
			if (enterList.Count >= pirate.Info.Reward.GetItems().Count)
			{
				return;
			}
			
			ShowSelectAnim(build);
		}

		private void ShowSelectAnim(Building build)
		{
			isAnim = true;
			// Takes the first empty slot. After a cancel this can be a gap in the middle rather
			// than the last slot.
			ExplorePirateSelectRoleController targetCtrl = selectRoleItemList.Find(i => i.Build == null);
			// A clone of the clicked role cell is parented under the slot grid and set to the
			// role's world position, so it starts over the original. The clone's CurveHelper is
			// removed.
			GameObject copyObj = NGUITools.AddChild(targetCtrl.transform.parent.gameObject, roleItemDic[build].gameObject);
			Object.Destroy(copyObj.GetComponent<CurveHelper>());
			copyObj.transform.position = roleItemDic[build].transform.position;
			roleItemDic[build].SetSelect(true);
			
			// Over 0.3 seconds the clone moves to the slot while shrinking to half size. When it
			// finishes, the build is recorded, reward cell count-1 is lit, the slot is filled and
			// the clone is destroyed; with one role already entered, the second lights reward cell
			// 1.
			HOTween.To(copyObj.transform, 0.3f, new TweenParms()
			           .Prop("position", targetCtrl.transform.position)
			           .Ease(EaseType.EaseInQuad)
			           .Prop("localScale", new Vector3(0.5f, 0.5f, 1.0f))
			           .OnComplete(
				()=>
			{
				isAnim = false;
				enterList.Add(build);
				LSharpHelper.GetLSharp<PirateRewardController>(rewardGrid.GetItem(enterList.Count - 1)).SetStatus(true);
				targetCtrl.Select(build);
				Object.Destroy(copyObj);
			}
			));
		}

		public void OnRoleSelectClick(ExplorePirateSelectRoleController selectRole)
		{
			if (isAnim)
			{
				return;
			}

			ShowCancelAnim(selectRole);
		}

		private void ShowCancelAnim(ExplorePirateSelectRoleController selectRole)
		{
			isAnim = true;
			// After the removal, the count equals the index of the last lit reward cell, so that
			// cell is dimmed. With three entered and one cancelled, cell 2 goes dark whichever
			// role was removed.
			enterList.Remove(selectRole.Build);
			ExplorePirateRoleController ctrl = roleItemDic[selectRole.Build];
			
			selectRole.SetEmpty();
			isAnim = false;
			LSharpHelper.GetLSharp<PirateRewardController>(rewardGrid.GetItem(enterList.Count)).SetStatus(false);
			ctrl.SetSelect(false);
		}

		private void OnCrusadeClick()
		{
			// Nothing is sent while no role is entered.
			if (enterList.Count == 0)
			{
				return;
			}

			List<int> ids = new List<int>();
			for (int i = 0; i < enterList.Count; i++)
			{
				ids.Add(enterList[i].ID);
			}
			// On success the panel closes, the task system is told and the pirate starts its
			// countdown.
			WorldMapManager.Instance.CrusadePirate(pirate.Info, ids, 
                delegate 
                    {
                        mBehavior.GetComponent<UIComponent>().End();
                        TaskEventManager.Instance.OnCrusadePirate();

				        pirate.StartCrusade();
				    }, 
                OnCrusadeErr);
		}

		private void OnCrusadeErr(int err)
		{
			// Error 2210 removes the pirate and 2211 only shows a tip. The panel closes for every
			// error.
			if (err == 2210)
			{
				WeakTipController.Create(LanguageTool.GetText("explore_pirate_not_exist"));
				pirate.DestroyPirate();
			}
			else if (err == 2211)
			{
				WeakTipController.Create(LanguageTool.GetText("explore_pirate_is_crusading"));
			}

			gameObject.GetComponent<UIComponent>().End();
		}
    }

    /// <summary>
    /// One role cell per role config. It shows a lock when the player owns no building of that
    /// config.
    /// </summary>
    public class ExplorePirateRoleController : LMonoBehaviour
    {
		private UISprite icon;
		private GameObject selectedObj;
		private GameObject lockObj;

		public bool IsSelected { get; private set; }
		public bool IsUseless { get; private set; }
		public int ConfigID { get; private set; }

		public Building Build { get; private set; }

		public ExplorePirateRoleController(LSharpBehavior behavior) : base(behavior)
		{
			icon = mBehavior.GetSprite("Icon_Sprite");
			selectedObj = mBehavior.GetCtrl("Selected");
			lockObj = mBehavior.GetCtrl("Lock");

			EventDelegate.Add(mBehavior.GetComponent<UIButton>().onClick, OnRoleClick);
		}

		public void Init(BuildingConfig config)
		{
			ConfigID = config.Id;
			icon.spriteName = config.Id.ToString();
			bool isLock = false;
			// A config with no building is locked and useless. Otherwise its first building is
			// used, and the cell is useless while that role is in battle.
			if (BuildingManager.Instance.GetBuildingsByConfigId(config.Id).Count == 0)
			{
				isLock = true;
				IsUseless = true;
			}
			else
			{
				Build = BuildingManager.Instance.GetBuildingsByConfigId(config.Id)[0];
				IsUseless |= WorldMapManager.Instance.IsRoleInBattle(Build.ID);
			}

			lockObj.SetActive(isLock);
			// Useless cells are drawn at half alpha.
			SetAlpha(IsUseless);
		}

		private void OnRoleClick()
		{
			if (IsUseless)
			{
				return;
			}

			if (IsSelected)
			{
				return;
			}

			ExplorePirateController.Instance.OnRoleClick(Build);
		}

		public void SetSelect(bool isSelect)
		{
			IsSelected = isSelect;
			selectedObj.SetActive(isSelect);
			// Selected cells are also dimmed to half alpha. Only usable cells get selected, so
			// restoring full alpha on deselect matches how they started.
			SetAlpha(isSelect);
		}

		private void SetAlpha(bool isAlpha)
		{
			float value = isAlpha ? 0.5f : 1f;
			foreach (UISprite sp in gameObject.GetComponentsInChildren<UISprite>())
			{
				sp.alpha = value;
			}
			// The selection marker keeps full alpha whatever the rest of the cell shows.
			selectedObj.GetComponent<UISprite>().alpha = 1f;
		}
    }

    /// <summary>
    /// A selection slot. Build is null while the slot is empty, and clicks on an empty slot are
    /// ignored.
    /// </summary>
    public class ExplorePirateSelectRoleController : LMonoBehaviour
    {
		private UISprite icon;
		private UIButton cancelBtn;

		public Building Build { get; private set; }

		public ExplorePirateSelectRoleController(LSharpBehavior behavior) : base(behavior)
		{
			icon = mBehavior.GetSprite("Icon_Sprite");
			
			EventDelegate.Add(gameObject.GetComponent<UIButton>().onClick, OnRoleClick);
		}

		public void Select(Building build)
		{
			Build = build;
			icon.gameObject.SetActive(true);
			icon.spriteName = build.config.Id.ToString();
		}

		private void OnRoleClick()
		{
			if (Build == null)
			{
				return;
			}
			ExplorePirateController.Instance.OnRoleSelectClick(this);
		}

		public void SetEmpty()
		{
			icon.gameObject.SetActive(false);
			Build = null;
		}
    }

    public class PirateRewardController : LMonoBehaviour
    {
		private KnapsackItemController lightCtrl;
		private KnapsackItemController grayCtrl;

		public PirateRewardController(LSharpBehavior behavior) : base(behavior)
		{
			lightCtrl = LSharpHelper.GetLSharp<KnapsackItemController>(mBehavior.GetCtrl("Light"));
			UIHelper.SetBlueOutlineLabel(lightCtrl.numTxt);
			grayCtrl = LSharpHelper.GetLSharp<KnapsackItemController>(mBehavior.GetCtrl("Gray"));
			UIHelper.SetBlueOutlineLabel(grayCtrl.numTxt);
			// Starts dimmed, and the panel lights cells as roles are entered.
			SetStatus(false);
			lightCtrl.format = grayCtrl.format = "X{0}";
		}

		public void Init(KnapsackItem item)
		{
			lightCtrl.Refresh(item, false);
			grayCtrl.Refresh(item, false);
		}

		public void SetStatus(bool light)
		{
			lightCtrl.gameObject.SetActive(light);
			grayCtrl.gameObject.SetActive(!light);
		}
    }
}
