/*
 * Shop panel with four tabs whose indexes are cast to ShopType. The coin and diamond tabs show
 * ShopManager catalog lists cached in moneyItemDic. Loading one of those types chains a request
 * for the other if it is missing. The recharge grid is rebuilt each time its tab is clicked. The
 * limited-gift grid is built in the constructor and rebuilt on MallManager's day update. The
 * currency labels follow KnapsackManager change events, and OnDestroy removes both subscriptions.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Base
{
    public class ShopPanelController : LMonoBehaviour
    {
        private const string GUI_PATH = "ShopPanel";

        private UIGridEx btnGrid;

        private Dictionary<ShopType, List<ShopConfig>> moneyItemDic = new Dictionary<ShopType, List<ShopConfig>>();
        private UIGridEx buyDiamondGrid;

        private List<RechargeRewardConfig> rechargeList;
        private UIGridEx rechargeGrid;

        private UIGridEx buyCoinGrid;

        private UILabel diamondLabel;
        private UILabel coinLabel;

        private MallConfig[] giftArray;
        private UIGridEx limitGrid;

        public ShopPanelController(LSharpBehavior behavior) : base(behavior)
        {
            diamondLabel = mBehavior.GetLabel("Diamond_NumLabel");
            coinLabel = mBehavior.GetLabel("Coin_NumLabel");
            btnGrid = mBehavior.GetCtrl("BtnGrid").GetComponent<UIGridEx>();
            btnGrid.onInitializeItem = OnInitializeBtn;
            // Creates four tab cells, so ShopType values 0 to 3 must match the tab order and the
            // child node names used in OnInitializeBtn.
            btnGrid.Resize(4);


            buyDiamondGrid = mBehavior.GetChildComponent<UIGridEx>("BuyDiamond_Grid");
            buyDiamondGrid.onInitializeItem = OnInitializeBuyDiamondItem;

            buyCoinGrid = mBehavior.GetChildComponent<UIGridEx>("BuyCoin_Grid");
            buyCoinGrid.onInitializeItem = OnInitializeBuyCoinItem;

            rechargeGrid = mBehavior.GetChildComponent<UIGridEx>("RechargeReward_Grid");
            rechargeGrid.onInitializeItem = OnInitializeRechargeItem;
            // The recharge list is read once here; later tab clicks only resize the grid over this
            // same list.
            rechargeList = RechargeRewardManager.Instance.GetConfigs();


            limitGrid = mBehavior.GetChildComponent<UIGridEx>("Limit_Grid");
            limitGrid.onInitializeItem = OnInitializeLimitItem;
            giftArray = MallManager.Instance.GetMallConfigByType(1, true);
            limitGrid.Resize(giftArray.Length,true);

            KnapsackManager.Instance.changeNumEvent += OnSetNum;
            OnSetNum((int)BaseKnapsackType.Coin);
            // Both currency labels are filled once up front, and later changes arrive through
            // changeNumEvent.
            OnSetNum((int)BaseKnapsackType.Diamond);

            MallManager.Instance.dayUpdateEvent += OnDayUpdate;
        }

        public static void Create()
        {
            Create(ShopType.BuyCoin);
        }

        public static void Create(ShopType shopType)
        {
            // For coin or diamond, the panel is created inside the catalog callback, so no panel
            // opens while ShopManager has no catalog loaded.
            if (shopType == ShopType.BuyCoin || shopType == ShopType.BuyDiamond)
            {
                // Server good type is 1 for coins and 0 for diamonds, the ShopType values.
                int type = shopType == ShopType.BuyCoin ? 1 : 0;
                ShopManager.Instance.GetGoodInfo(type, (configList) =>
                    {
                        ShopPanelController ctrl = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH).GetLSharp<ShopPanelController>();
                        ctrl.InitLoadData(shopType, configList);
                        ctrl.ExecuteBtn(shopType);

                    });
            }
            else
            {
                // For other tabs, the panel opens at once on the requested tab, and coins are
                // loaded afterward, which in turn loads diamonds.
                ShopPanelController ctrl = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH).GetLSharp<ShopPanelController>();
                ctrl.ExecuteBtn(shopType);
                ShopManager.Instance.GetGoodInfo((int)ShopType.BuyCoin, (configList) =>
                    {
                        ctrl.InitLoadData(ShopType.BuyCoin, configList);
                    });
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            // Both subscriptions are removed, so the destroyed panel's labels and grid are no
            // longer updated.
            KnapsackManager.Instance.changeNumEvent -= OnSetNum;
            MallManager.Instance.dayUpdateEvent -= OnDayUpdate;
        }

        private void OnSetNum(int typeId)
        {
            // Events for other item types are ignored.
            if (typeId == (int)BaseKnapsackType.Diamond)
            {
                diamondLabel.text = KnapsackManager.Instance.GetDiamond().ToString();
            }
            else if (typeId == (int)BaseKnapsackType.Coin)
            {
                coinLabel.text = KnapsackManager.Instance.GetCoin().ToString();
            }
        }

        private void OnInitializeBtn(GameObject obj, int index)
        {
            ShopType type = (ShopType)index;

            UILabel normalLabel = UIHelper.FindChildDeep(obj, "Normal_Label").GetComponent<UILabel>();
            UILabel selectedLabel = UIHelper.FindChildDeep(obj, "Selected_Label").GetComponent<UILabel>();


            // Both tab labels use a key built from the lowercased type name; a type named X reads
            // "info_btn_x_label". The tab also activates the child node named after the type.
            normalLabel.text = selectedLabel.text = LanguageManager.GetInstance().GetText(string.Format("info_btn_{0}_label", type.ToString().ToLower()));
            obj.GetComponent<UIToggledObjects>().activate.Add(mBehavior.GetCtrl(type.ToString()));   //添加索引

            // Only tab index 2 gets this handler, which resizes the recharge grid to the current
            // list count on every click.
            if (index == 2)
            {
                EventDelegate.Add(obj.GetComponent<UIButton>().onClick, () =>
                {
                    rechargeGrid.Resize(rechargeList.Count, true);
                });
            }
        }


        public void InitLoadData(ShopType shopType, List<ShopConfig> configList)
        {
            // Each call stores its own type before checking for the other one, so the chain stops
            // after two calls. Example: BuyCoin stores coins and requests diamonds; the diamond
            // call finds coins present and stops.
            moneyItemDic[shopType] = configList;

            if (shopType == ShopType.BuyCoin)
            {
                buyCoinGrid.Resize(moneyItemDic[shopType].Count);
                if (!moneyItemDic.ContainsKey(ShopType.BuyDiamond)) //加载另一种商品信息
                {
                    ShopManager.Instance.GetGoodInfo((int)ShopType.BuyDiamond, (iConfigList) =>
                        {
                            InitLoadData(ShopType.BuyDiamond, iConfigList);
                        });
                }
            }
            else if (shopType == ShopType.BuyDiamond)
            {
                buyDiamondGrid.Resize(moneyItemDic[shopType].Count);
                if (!moneyItemDic.ContainsKey(ShopType.BuyCoin))
                {
                    ShopManager.Instance.GetGoodInfo((int)ShopType.BuyCoin, (iConfigList) =>
                        {
                            InitLoadData(ShopType.BuyCoin, iConfigList);
                        });
                }
            }
        }


        public void ExecuteBtn(ShopType type)
        {
            // Selects the tab's toggle and runs its onClick handlers, so opening on tab 2 also
            // fills the recharge grid.
            GameObject obj =  btnGrid.GetItem((int)type);
            obj.GetComponent<UIToggle>().Set(true);
            EventDelegate.Execute(obj.GetComponent<UIButton>().onClick);
        }
        private void OnInitializeBuyDiamondItem(GameObject obj, int index)
        {
            // Cells index the cached list, so the grid is resized only after InitLoadData has
            // stored that list.
            obj.GetLSharp<MoneyItemController>().Set(moneyItemDic[ShopType.BuyDiamond][index]);
            // Points the cell's drag handler at the enclosing scroll view so dragging a cell
            // scrolls the list.
            obj.GetComponent<UIDragScrollView>().scrollView = obj.GetComponentInParent<UIScrollView>();
        }

        private void OnInitializeBuyCoinItem(GameObject obj, int index)
        {
            obj.GetLSharp<MoneyItemController>().Set(moneyItemDic[ShopType.BuyCoin][index]);
            obj.GetComponent<UIDragScrollView>().scrollView = obj.GetComponentInParent<UIScrollView>();
        }



        private void OnInitializeRechargeItem(GameObject obj, int index)
        {
            obj.GetLSharp<RechargeItemController>().Set(rechargeList[index]);
            obj.GetComponent<UIDragScrollView>().scrollView = obj.GetComponentInParent<UIScrollView>();
        }

        private void OnInitializeLimitItem(GameObject obj, int index)
        {
            obj.GetLSharp<LimitItemController>().Init(giftArray[index]);
        }

        private void OnDayUpdate()
        {
            // The gift list is fetched again and the grid resized, so the limited offers follow
            // the day change.
            giftArray = MallManager.Instance.GetMallConfigByType(1, true);
            limitGrid.Resize(giftArray.Length, true);
        }
    }
}
