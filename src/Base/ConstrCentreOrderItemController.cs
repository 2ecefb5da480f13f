/*
 * Draws one order row in the construction centre grid. Init stores the order, and RefreshPanel
 * either starts a countdown that shows the empty state or fills the row with the name, rewards, an
 * optional environment bonus and a destination tip. Clicking the row shakes it, selects its toggle
 * and asks ConstrCentreController.Instance to show the order details. Refresh does the same redraw
 * after the order changes.
 */
using UnityEngine;
using Holoville.HOTween;
using Basic;

namespace Base
{
    public class ConstrCentreOrderItemController : LMonoBehaviour
    {
        public UIButton itemBtn { get; private set; }
        private GameObject normalObj;
        private GameObject completedObj;
        private UILabel nameLabel;
        private UIGrid rewardGrid;
        private KnapsackItemController coinReward;
        private KnapsackItemController expReward;
        private KnapsackItemController envReward;
        private UILabel rewardDstTip;

        private UISprite bg;
        private GameObject emptyObj;

        /// <summary>
        /// The transform that ShakeAnim rotates.
        /// </summary>
        public Transform ShakePoint;
        private Transform animTrans;

        private ConstrCentreOrderInfo orderInfo;
        private Coroutine cdCoroutine;
        /// <summary>
        /// Set from RewardManager.CostCheck on the order cost in RefreshInfo and false while the
        /// order is empty; ConstrCentreController uses it to pick the first selected order.
        /// </summary>
        public bool Complete { get; private set; }

        public ConstrCentreOrderItemController(LSharpBehavior behavior) : base(behavior)
        {
            normalObj = mBehavior.GetCtrl("Normal");
            completedObj = mBehavior.GetCtrl("Completed");
            nameLabel = mBehavior.GetLabel("NameLabel");
            UIHelper.SetDarkGreenLabel(nameLabel);
            rewardGrid = mBehavior.GetGrid("Grid");
            coinReward = LSharpHelper.GetLSharp<KnapsackItemController>(mBehavior.GetCtrl("Reward_Coin"));
            coinReward.normalColor = ColorType.Brown;
            expReward = LSharpHelper.GetLSharp<KnapsackItemController>(mBehavior.GetCtrl("Reward_Exp"));
            expReward.normalColor = ColorType.Brown;
            envReward = LSharpHelper.GetLSharp<KnapsackItemController>(mBehavior.GetCtrl("Reward_Env"));
            envReward.normalColor = ColorType.Brown;
            rewardDstTip = mBehavior.GetLabel("WarehouseDstTip");
            UIHelper.SetBrownLabel(rewardDstTip);

            bg = mBehavior.GetSprite("BG");
            emptyObj = mBehavior.GetCtrl("Empty");
            ShakePoint = mBehavior.GetCtrl("ShakePoint").transform;
            EventDelegate.Add(GetComponent<UIButton>().onClick, OnItemClick);
        }

        public void Init(ConstrCentreOrderInfo info)
        {
            this.orderInfo = info;
            RefreshPanel();
        }

        private void RefreshPanel()
        {
            // Stops an earlier countdown so that two coroutines never drive the same row.
            if (cdCoroutine != null)
            {
                StopCoroutine(cdCoroutine);
            }

            if (orderInfo.IsEmpty)
            {
                cdCoroutine = StartCoroutine(_StartCD());
            }
            else
            {
                RefreshInfo();
            }
        }

        public void Refresh()
        {
            RefreshPanel();
            // Unlike Init, this also updates the detail view; it is used after a refresh or a
            // delete.
            ConstrCentreController.Instance.ShowOrderInfo(orderInfo);
        }

        public void ShakeAnim()
        {
            // Kills the previous shake and zeroes the rotation, so repeated clicks start from rest
            // instead of from an offset angle.
            HOTween.Kill(ShakePoint);
            ShakePoint.localEulerAngles = Vector3.zero;
            HOTween.Shake(ShakePoint, 4, new TweenParms().Prop("localEulerAngles", new Vector3(0, 0, 10)), 0.1f, 0.5f);
        }

        private void OnItemClick()
        {
            ShakeAnim();
            // Marks this row as the selected toggle.
            GetComponent<UIToggle>().Set(true);
            ConstrCentreController.Instance.ShowOrderInfo(orderInfo);
        }

        private System.Collections.IEnumerator _StartCD()
        {
            this.Complete = false;
            normalObj.SetActive(false);
            emptyObj.SetActive(true);
            // Empty rows use the plain background.
            bg.spriteName = "cc_order";

            while (orderInfo.IsEmpty)
            {
                // Polls every 0.1 seconds until the order has content.
                yield return new WaitForSeconds(0.1f);
            }

            RefreshInfo();
        }

        private void RefreshInfo()
        {
            normalObj.SetActive(true);
            emptyObj.SetActive(false);

            // Passes false as the second argument here, whereas the trade button in the detail
            // view passes true.
            this.Complete = RewardManager.Instance.CostCheck(orderInfo.Cost, false);
            completedObj.SetActive(Complete);

            nameLabel.text = LanguageTool.GetText(string.Format("dst_{0}", orderInfo.DstId));

            coinReward.Refresh(orderInfo.Reward.GetItem((int)BaseKnapsackType.Coin), false);
            expReward.Refresh(orderInfo.Reward.GetItem((int)BaseKnapsackType.Exp), false);

            CentreOrderDstConfig dstConfig = ConstrOrderDstManager.Instance.GetConfig(orderInfo.DstId);

            // A positive EnvValue switches to the special background and shows a bonus label; for
            // example, EnvValue 5 shows "+5".
            if (orderInfo.EnvValue > 0)
            {
                bg.spriteName = "cc_order_special";
                envReward.gameObject.SetActive(true);
                envReward.numTxt.text = string.Format("+{0}", orderInfo.EnvValue);
            }
            else
            {
                bg.spriteName = "cc_order";
                envReward.gameObject.SetActive(false);
            }

            // Only Warehouse and Exchange destinations show a tip, keyed by the destination config
            // ID.
            if (dstConfig.Type == OrderDstType.Warehouse || dstConfig.Type == OrderDstType.Exchange)
            {
                rewardDstTip.gameObject.SetActive(true);
                rewardDstTip.text = LanguageTool.GetText(string.Format("order_dst_tip_{0}", dstConfig.ID));
            }
            else
            {
                rewardDstTip.gameObject.SetActive(false);

            }

            //翻译后，主题字数比较多，需要靠近起始位置
            if (orderInfo.EnvValue > 0 || dstConfig.Type == OrderDstType.Warehouse || dstConfig.Type == OrderDstType.Exchange)
            {
                // Any extra line, either the bonus or the tip, moves the grid to y 23 with cells
                // 37 high; otherwise the grid sits at y 15 with cells 44 high.
                rewardGrid.transform.localPosition = new Vector3(0, 23);
                rewardGrid.cellHeight = 37;
            }
            else
            {
                rewardGrid.transform.localPosition = new Vector3(0, 15);
                rewardGrid.cellHeight = 44;
            }
            rewardGrid.Reposition();
        }
    }
}
