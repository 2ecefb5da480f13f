/*
 * Drives the festival exchange window, where the player converts the event's produced resource
 * into its exchangeable resource a chosen number of times. Create instantiates the panel and calls
 * Refresh. Refresh picks the first produce and exchange resources from the event config, reads the
 * per-exchange cost from the target resource's config and sets the count to 1. The plus and minus
 * buttons go through Change, which clamps the count, redraws the labels and reruns Check to enable
 * buttons against current stock. Exchange passes a cost check, sends the request through
 * FestivalManager and resets the count to 1 on success.
 */
using UnityEngine;

namespace Base
{
    /// <summary>
    /// 节日活动兑换界面.
    /// </summary>
    public class FestivalExchangePanelController : LMonoBehaviour
    {
        private const string GUI_PATH = "FestivalExchangePanel";

        private UISprite topKnap;
        private UILabel topLabel;

        private UISprite sourceKnap;
        private UILabel sourceLabel;

        private UISprite toKnap;
        private UILabel toLabel;

        private UISprite costSpr;
        private UILabel costLabel;

        private UIRepeatButton reduceBtn;
        private UIRepeatButton addBtn;
        private UILabel inputLabel;

        /// <summary>
        /// Number of exchanges selected. It stays at 1 or more once Change has run.
        /// </summary>
        private int currentTimes = 0;
        private FestivalData festivalData;

        /// <summary>
        /// Amount of the source resource that one exchange costs. It keeps its previous value if
        /// the target resource lists no cost.
        /// </summary>
        private int costNum = 0;
        private int sourceId;
        private int toId;

        private UIButton exchangeBtn;

        private int eventId;

        public FestivalExchangePanelController(LSharpBehavior behavior) : base(behavior)
        {

            behavior.GetLabel("Title").text = LanguageTool.GetText("festival_exchange") ;
            topKnap = behavior.GetSprite("Knap_Top");
            topLabel = behavior.GetLabel("Knap_Top_Num");

            sourceKnap = behavior.GetSprite("Knap_L");
            sourceLabel = behavior.GetLabel("Knap_L_Num");

            toKnap = behavior.GetSprite("Knap_R");
            toLabel = behavior.GetLabel("Knap_R_Num");

            inputLabel = behavior.GetLabel("InputLabel");

            costSpr = behavior.GetSprite("Exchange_CostSpr");
            costLabel = behavior.GetLabel("ExchangeBtnSprLabel");
            
            reduceBtn = behavior.GetCtrl("ReduceBtn").GetComponent<UIRepeatButton>();
            addBtn = behavior.GetCtrl("AddBtn").GetComponent<UIRepeatButton>();

            exchangeBtn = behavior.GetBtn("ExchangeBtn");

            EventDelegate.Add(reduceBtn.onClick, OnReduce);
            EventDelegate.Add(addBtn.onClick, OnAdd);

            // Keeps the stock label live while the panel exists. The handler is removed again in
            // OnDestroy.
            KnapsackManager.Instance.changeNumEvent += OnChangeKnap;
            EventDelegate.Add(exchangeBtn.onClick, OnExchangeClick);

            Check();

        }

        public static void Create(FestivalData data)
        {
            var panelObj = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
            panelObj.GetLSharp<FestivalExchangePanelController>().Refresh(data);
        }


        private void Refresh(FestivalData data)
        {
            festivalData = data;
            eventId = data.ID;
            currentTimes = 0;
            sourceId = data.Config.GetFirstProduceRes();
            toId = data.Config.GetFirstExchangeRes();
            topKnap.spriteName = costSpr.spriteName = sourceKnap.spriteName = GlobalFormat.KnapsackItemFormat(sourceId);
            toKnap.spriteName = GlobalFormat.KnapsackItemFormat(toId);
            OnChangeKnap(sourceId);
            var config = ResourcesManager.Instance.GetResourcesConfigById(toId);
            if (config.Cost.GetItems().Count > 0)
            {
                costNum = config.Cost.GetItems()[0].GetNum();
            }

            Change(1);
        }


        private void OnReduce()
        {

            Change(-1);
        }

        private void OnAdd()
        {
            Change(1);
        }

        private void Check()
        { 
            var knapNum = KnapsackManager.Instance.GetItemNum(sourceId);
            // Plus is enabled only if one more exchange is still affordable. With costNum 5,
            // currentTimes 2 and 14 in stock, 5 × 3 = 15 > 14, so it turns off.
            addBtn.isEnabled = costNum * (currentTimes + 1) <= knapNum;
            reduceBtn.isEnabled = currentTimes > 1;
            // Exchange is enabled when at least one exchange is affordable, even if the selected
            // count costs more. The full cost is checked by CostCheck in OnExchangeClick.
            exchangeBtn.isEnabled = knapNum >= costNum;
            if (exchangeBtn.isEnabled)
            {
                UIHelper.SetYellowBtnLabel(costLabel);
            }
            else
            {
                UIHelper.SetGrayBtnLabel(costLabel);
            }
        }

        private void Change(int num)
        {
            currentTimes += num;
            // Clamp so minus never goes below one exchange. Refresh relies on this by setting the
            // count to 0 and then adding 1.
            currentTimes = Mathf.Max(1, currentTimes);
            RefreshUI();
            Check();
        }

        private void RefreshUI()
        {
            sourceLabel.text = costLabel.text = (costNum * currentTimes).ToString();
            toLabel.text = inputLabel.text = currentTimes.ToString() + string.Empty;
        }


        private void OnExchangeClick()
        {
            //检查是否有足够道具兑换
            if (currentTimes > 0)
            {
                // Total cost is the per-exchange cost times the count, e.g. 5 × 3 = 15 of the
                // source resource.
                var costInfo = RuleInfo<CostInfo>.Create(KnapsackItem.Create(sourceId, costNum * currentTimes));

                if (RewardManager.Instance.CostCheck(costInfo))
                {
                    ExchangeCommand();
                }
            }
        }

        private void ExchangeCommand()
        {
            FestivalManager.Instance.ExchangeCommand(eventId, toId, currentTimes, ExchangeSucess);
        }

        private void ExchangeSucess()
        {
            // After a successful exchange the count returns to 1, and Check re-evaluates the
            // buttons against the stock as it now stands.
            currentTimes = 1;
            this.RefreshUI();
            WeakTipController.Create(LanguageManager.GetInstance().GetText("shop_buy_success_title"));
            Check();
        }

        private void OnChangeKnap(int type)
        {
            // Ignores changes to other items and to the unset id 0.
            if (type == sourceId && sourceId > 0)
            {
                this.topLabel.text = KnapsackManager.Instance.GetItemNum(sourceId) + string.Empty;
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            KnapsackManager.Instance.changeNumEvent -= OnChangeKnap;
        }
    }
}
