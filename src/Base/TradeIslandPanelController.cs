/*
 * Panel for a single trade island. The constructor publishes itself as the static Instance, looks
 * up widgets, wires the three grids, sets tab labels, plays the open sound, broadcasts the guide
 * event and sets up a role model. Create instantiates the prefab and calls Init, which loads this
 * island's info and config from TradeIslandManager and then runs Refresh. Refresh updates the
 * favor display and resizes the three grids, whose cell callbacks pass per-slot info and the
 * cached favor level to the slot controllers. Slot controllers call the public action methods,
 * which forward to TradeIslandManager together with this island's info.
 */
using System.Linq;
using Holoville.HOTween;
using UnityEngine;

namespace Base
{
    /// <summary>
    /// 交易岛 
    /// </summary>
    public class TradeIslandPanelController : LMonoBehaviour
    {
        private const string GUI_PATH = "TradeIslandPanel"; //界面资源路径name

        private UILabel favorLevel;
        private UIProgressBar favorExpPB;
        private UILabel favorExpValue;

        private UIGridEx orderGrid;
        private UIGridEx resGrid;
        private UIGridEx treasureGrid;

        private TradeIslandConfig config;
        private TradeIslandInfo info;
        private GameObject favorItem;
        private FavorLevelConfig favorConfig;

        private GameObject favorNext;
        private UILabel favorNextLabel;

        private int lastFavorLevel = -1;
        /// <summary>
        /// Slot controllers reach the panel through this static. OnDestroy sets it to null, so slot
        /// code relying on it works only while the panel exists.
        /// </summary>
        public static TradeIslandPanelController Instance { get; private set; }

        public TradeIslandPanelController(LSharpBehavior behavior)
            : base(behavior)
        {
            Instance = this;
            favorItem = mBehavior.GetCtrl("FavorItem");
            favorItem.SetActive(false);
            favorLevel = mBehavior.GetLabel("Favor_Level");
            favorExpPB = mBehavior.GetChildComponent<UIProgressBar>("Favor_Exp");
            favorExpValue = mBehavior.GetLabel("Favor_Exp_Value");
            favorNext = mBehavior.GetCtrl("FavorNext");
            favorNextLabel = mBehavior.GetLabel("FavorNext_Label");

            orderGrid = mBehavior.GetChildComponent<UIGridEx>("OrderList");
            orderGrid.onInitializeItem = OnInitializeOrder;
            resGrid = mBehavior.GetChildComponent<UIGridEx>("ResList");
            resGrid.onInitializeItem = OnInitializeRes;
            treasureGrid = mBehavior.GetChildComponent<UIGridEx>("TreasureList");
            treasureGrid.onInitializeItem = OnInitializeTreasure;

            mBehavior.GetLabel("Favor_Label").text = LanguageTool.GetText(LanguageTradeIslandKeys.favor);
            
            UILabel normalLabel = mBehavior.GetLabel("OrderBtn_Normal_Name");
            UILabel selectLabel = mBehavior.GetLabel("OrderBtn_Selected_Name");
            string name = LanguageTool.GetText(LanguageTradeIslandKeys.trade_island_order);
            normalLabel.text = name;
            selectLabel.text = name;

            normalLabel = mBehavior.GetLabel("ResBtn_Normal_Name");
            selectLabel = mBehavior.GetLabel("ResBtn_Selected_Name");
            name = LanguageTool.GetText(LanguageTradeIslandKeys.trade_island_resource);
            normalLabel.text = name;
            selectLabel.text = name;

            normalLabel = mBehavior.GetLabel("TreasureBtn_Normal_Name");
            selectLabel = mBehavior.GetLabel("TreasureBtn_Selected_Name");
            name = LanguageTool.GetText(LanguageTradeIslandKeys.trade_island_treasure);
            normalLabel.text = name;
            selectLabel.text = name;

            AudioManager.Instance.PlaySound("island_open");
            EventNotificationCenter.GetInstance().Broadcast("tradeisland_guide", "tradeisland_guide");

            InitModel();
        }

        public static void Create(int id)
        {
            GameObject dlg = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
            // Init must run right after construction, because the grid callbacks read info, config
            // and favorConfig.
            LSharpHelper.GetLSharp<TradeIslandPanelController>(dlg).Init(id);
        }

        public override void OnDestroy()
        {
            // Cleared before base.OnDestroy, so slot code running from here on sees no panel.
            Instance = null;
            base.OnDestroy();

            AudioManager.Instance.PlaySound("island_close");
        }

        private void InitModel()
        {
            UIRoleController controller = UIRoleController.GetModelCtrl(mBehavior.GetCtrl("role"));
            controller.Init(14000);
            controller.PlayLoopAnim("xiuxian");
            controller.SetBoxCollider(false);
        }

        public void Init(int id)
        {
            info = TradeIslandManager.Instance.GetInfo(id);
            config = TradeIslandManager.Instance.GetConfig(id);
            Refresh();
        }

        private void Refresh()
        {
            // Cached here because the grid cell callbacks read favorConfig.Level when they
            // initialise slots.
            favorConfig = FavorLevelManager.Instance.GetLeveConfig(info.FavorExp);

            favorLevel.text = GlobalFormat.FavorName(favorConfig.Level);
            favorExpValue.text = string.Format("{0}/{1}", favorConfig.CurExp, favorConfig.NextExp);
            // The float cast avoids integer division. For example, 30 of 120 gives 0.25 rather
            // than 0.
            favorExpPB.value = favorConfig.CurExp / (float)favorConfig.NextExp;

            // favorNext is only ever deactivated here. The else branch updates its label and
            // leaves its active state as it is.
            if (favorConfig.Level == FavorLevelManager.Instance.MaxLevel)
            {
                favorNext.SetActive(false);
            }
            else
            {
                favorNextLabel.text = GlobalFormat.FavorName(favorConfig.Level + 1);
            }

            // Grid sizes follow the config list counts, and the cell callbacks fetch info at the
            // same index.
            orderGrid.Resize(config.OrderList.Count);
            resGrid.Resize(config.ResList.Count);
            treasureGrid.Resize(config.TreasureList.Count);
            // -1 marks the first refresh, so opening the panel plays no level-up sound.
            if (lastFavorLevel != favorConfig.Level && lastFavorLevel != -1)
            {
                AudioManager.Instance.PlaySound("favor_up");
            }
            lastFavorLevel = favorConfig.Level;
            // The level is reported on every refresh, not only when it changes.
            TaskEventManager.Instance.OnTradeIslandFavor(info.ID, lastFavorLevel);
        }

        private void OnInitializeOrder(GameObject obj, int index)
        {
            // The index is passed along so the order slot can show its number, 1-based.
            LSharpHelper.GetLSharp<TradeIslandOrderController>(obj).Init(favorConfig.Level, info.GetOrderInfo(index), index);
        }

        private void OnInitializeRes(GameObject obj, int index)
        {
            LSharpHelper.GetLSharp<TradeIslandResController>(obj).Init(favorConfig.Level, info.GetResInfo(index));
        }

        private void OnInitializeTreasure(GameObject obj, int index)
        {
            LSharpHelper.GetLSharp<TradeIslandTreasureController>(obj).Init(favorConfig.Level, info.GetTreasureInfo(index));
        }

        public void CompletedOrder(TradeIslandOrderInfo orderInfo, Transform anchor)
        {
            // When the manager reports success, the whole panel is refreshed and a favor icon
            // flies out from the button's position.
            TradeIslandManager.Instance.TradeIslandCompletedOrder(info, orderInfo, delegate
            {
                Refresh();
                FavorFly(anchor);
            }, anchor);
        }

        public void RefreshOrder(TradeIslandOrderInfo orderInfo, SystemDelegate.VoidDelegate onSuccess)
        {
            // Only onSuccess runs afterwards; the panel itself is not refreshed here.
            TradeIslandManager.Instance.TradeIslandRefreshOrder(info, orderInfo, onSuccess);
        }

        public void ClearOrderCD(TradeIslandOrderInfo orderInfo, SystemDelegate.VoidDelegate onComplete = null)
        {
            TradeIslandManager.Instance.TradeIslandClearOrderCD(info, orderInfo, onComplete);
        }

        public void BuyRes(TradeIslandResInfo resInfo, SystemDelegate.VoidDelegate onSuccess, Transform anchor)
        {
            TradeIslandManager.Instance.TradeIslandBuyRes(info, resInfo, onSuccess, anchor);
        }

        public void ClearResCD(TradeIslandResInfo resInfo, SystemDelegate.VoidDelegate onSuccess = null)
        {
            TradeIslandManager.Instance.TradeIslandClearResCD(info, resInfo, onSuccess);
        }

        public void BuyTreasure(TreasureInfo trea, SystemDelegate.VoidDelegate onSuccess, Transform anchor)
        {
            TradeIslandManager.Instance.TradeIslandBuyTreasure(info, trea, onSuccess, anchor);
        }
        public void ClearTreasureCD(TreasureInfo trea, SystemDelegate.VoidDelegate onSuccess = null)
        {
            TradeIslandManager.Instance.TradeIslandClearTreasureCD(info, trea, onSuccess);
        }

        public void FavorFly(Transform t)
        {
            var parms = new TweenParms();
            // Clones the hidden favorItem template under the panel and places it at the anchor's
            // world position. After a 0.5 s delay it tweens over 0.8 s to the favor level label,
            // and is then destroyed.
            GameObject copyFavor = NGUITools.AddChild(gameObject, favorItem);
            copyFavor.SetActive(true);
            copyFavor.transform.position = t.position;
            parms.Delay(0.5f);
            parms.OnComplete(delegate
            {
                Object.DestroyImmediate(copyFavor);
            });
            parms.Ease(EaseType.EaseInQuart).Prop("position", favorLevel.transform.position);
            HOTween.To(copyFavor.transform, 0.8f, parms);
        }
    }
}
