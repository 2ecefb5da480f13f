/*
 * Runs the exchange building panel. Create instantiates the prefab and passes the building data to
 * Refresh, which wires both tab panels to this controller and opens the current tab. The sell and
 * buy tabs call back into the On* methods and GetOrderInfo, which forward each request to the
 * building's Send*Command methods together with the same data. The coin and diamond counters
 * follow the knapsack's changeNumEvent until OnDestroy unsubscribes and clears the tabs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Base{
    public class ExchangePanelController : LMonoBehaviour{
        private const string GUI_PATH = "ExchangePanel";

        private ExchangeBuildingData data;
        private ExchangeBuilding exchangeBuild;
        /// <summary>
        /// Both tabs are added in the constructor, so SwitchPanel and Refresh can index any tab.
        /// </summary>
        private Dictionary<ExchangeTab,ExchangeTabPanel> tabDic = new Dictionary<ExchangeTab, ExchangeTabPanel>();

        private UIToggle sellToggle;
        private UIToggle buyToggle;
        private UILabel sellNormalLabel;
        private UILabel sellSelectLabel;
        private UILabel buyNormalLabel;
        private UILabel buySelectLabel;

        private UILabel titleLabel;
        private UILabel coinLabel;
        private UILabel diamondLabel;

        /// <summary>
        /// Starts as the enum's default value, so the tab that Refresh opens is the ExchangeTab
        /// member equal to 0.
        /// </summary>
        private ExchangeTab mCurrent;

        public ExchangePanelController(LSharpBehavior behavior): base(behavior){
            sellNormalLabel = mBehavior.GetLabel("Info_Btn_Sell_Normal_Label");
            sellSelectLabel = mBehavior.GetLabel("Info_Btn_Sell_Selected_Label");
            buyNormalLabel = mBehavior.GetLabel("Info_Btn_Buy_Normal_Label");
            buySelectLabel = mBehavior.GetLabel("Info_Btn_Buy_Selected_Label");
            titleLabel = mBehavior.GetLabel("Info_Top_HeadLine_label");
            UIHelper.SetDarkGreenLabel(titleLabel);
            coinLabel = mBehavior.GetLabel("Coin_Num");
            diamondLabel = mBehavior.GetLabel("Diamond_Num");
            // The two explicit calls fill the counters right away instead of waiting for a change
            // event.
            KnapsackManager.Instance.changeNumEvent += RefreshNum;
            RefreshNum(101);
            RefreshNum(102);
            
            tabDic.Add(ExchangeTab.Sell, new ExchangeSellPanel());
            tabDic.Add(ExchangeTab.Buy, new ExchangeBuyPanel());

            sellToggle = mBehavior.GetCtrl("Info_Btn_Sell").GetComponent<UIToggle>();
            buyToggle = mBehavior.GetCtrl("Info_Btn_Buy").GetComponent<UIToggle>();

            // Sets up the looping character animation: it plays the first entry of animList and
            // hands onClickFinish to PlayNextAnim.
            UIRoleController ctrl = UIRoleController.GetModelCtrl(behavior.GetCtrl("BG_Bottom_Anim"));		
			ctrl.Init(4005);
            ctrl.animList = new List<string>(){ "idle", "finish" };
			ctrl.PlayLoopAnim(ctrl.animList[0]);
			ctrl.onClickFinish = ctrl.PlayNextAnim;
        }

        public static void Create(ExchangeBuildingData exchangeData)
        {
            GameObject sellObj = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
	        // Refresh runs after construction because the tabs need building data that the
	        // constructor does not have.
	        LSharpHelper.GetLSharp<ExchangePanelController>(sellObj).Refresh(exchangeData);
        }

        public string Title {
            set {
                if (titleLabel != null) {
                    titleLabel.text = value;
                }
            }
        }

        private void Refresh(ExchangeBuildingData exchangeData) {
            data = exchangeData;
            // The cast assumes the data's building is an ExchangeBuilding; any other type throws
            // InvalidCastException.
            exchangeBuild = (ExchangeBuilding)exchangeData.build.bd;
            // OnAwake initializes and then closes each tab, so only the tab opened below becomes
            // visible.
            foreach (ExchangeTabPanel tab in tabDic.Values) {
                tab.OnAwake(this, mBehavior, data);
            }
            mBehavior.GetLabel("BG_Top_Anim_Title").text = data.build.config.Name;
            sellNormalLabel.text = LanguageTool.GetText(LanguageExchangeKeys.exchange_sell);
            sellSelectLabel.text = sellNormalLabel.text;
            buyNormalLabel.text = LanguageTool.GetText(LanguageExchangeKeys.exchange_buy);
            buySelectLabel.text = buyNormalLabel.text;
            tabDic[mCurrent].Open();
            // Toggle handlers are added only after the tabs are initialized, because SwitchPanel
            // needs their panels ready.
            EventDelegate.Add(sellToggle.onChange, OnToggle);
            EventDelegate.Add(buyToggle.onChange, OnToggle);
        }

        private void OnToggle() {
            // Both toggles call this handler. Whichever toggle is now on picks the tab, and
            // SwitchPanel ignores a request for the tab already open.
            if (sellToggle.value) {
                SwitchPanel(ExchangeTab.Sell);
            } else if (buyToggle.value) {
                SwitchPanel(ExchangeTab.Buy);
            }
        }
        private void RefreshNum(int type) {
            // 101 and 102 are the item types this panel shows as coin and diamond; any other type
            // changes nothing here.
            if (type == 101) {
                coinLabel.text = KnapsackManager.Instance.GetCoin() + string.Empty;
            }
            else if(type==102)
            {
                diamondLabel.text = KnapsackManager.Instance.GetDiamond() + string.Empty;
            }

        }
        
        public void SwitchPanel(ExchangeTab target){
                if (mCurrent != target){
                    tabDic[mCurrent].Close();
                    mCurrent = target;
                    tabDic[mCurrent].Open();
                }
        }

        public void OnUnlock(int columnId) {
            exchangeBuild.SendUnlockCommand(data, columnId);
        }

        public void OnCanelSell(int columnId) {
            exchangeBuild.SendCanelSellCommand(data, columnId);
        }

        public void OnPutaway(int columnId, int type, int num, int price) {
            // Only column ids 1 through 9 are sent; anything else is dropped without feedback.
            if (columnId > 0 && columnId < 10) {
                exchangeBuild.SendSellCommand(data, columnId, type, num, price);
            }
        }

        public void OnGetCoin(int columnId) {
            exchangeBuild.SendTakeCoinCommand(data, columnId);
            AudioManager.Instance.PlaySound("business", null, false);
        }

        public void GetOrderInfo(bool fast) {
            if (fast) {
                exchangeBuild.SendFastOrderCommand(data);
            } else {
                exchangeBuild.SendGetOrderCommand(data);
            }
        }

        public void OnBuyOrder(string sellGpId, int columnId, long addTime) {
            exchangeBuild.SendBuyOrderCommand(data, sellGpId, columnId, addTime);
            AudioManager.Instance.PlaySound("business", null, false);
        }
        
        public override void OnDestroy(){
            base.OnDestroy();

            // Clear lets each tab drop its subscriptions to the building data before the
            // dictionary is emptied.
            foreach(ExchangeTabPanel tabbb in tabDic.Values){
                tabbb.Clear();
            }

            tabDic.Clear();
            KnapsackManager.Instance.changeNumEvent -= RefreshNum;
        }
    }
}
