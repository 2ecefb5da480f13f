/*
 * Runs the trade-ship selection panel: it holds two page controllers, a row of page-number buttons
 * and left/right buttons, and flips between the ships listed by ShipyardManager. pageIndex indexes
 * shipIdList and names the ship on the front page. pageList[0] is the front page and pageList[1]
 * the back page; the back page is loaded with the target ship before each flip and swapped to the
 * front when the flip ends. turnEnable blocks new flips while one is running, and BuildShip sends
 * the chosen ship to the server and applies the reply.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// 订单船台管理器
    /// </summary>
    public class TradeShipPanelController : LMonoBehaviour
    {
        /// <summary>
        /// Set in the constructor and cleared in OnDestroy; the pages and page-number buttons reach
        /// the panel through it.
        /// </summary>
        public static TradeShipPanelController Instance { get; private set; }
        const string GUI_PATH = "TradeShipPanel";

        public TradePortBuildingData Data { get; private set; }

        public static void Create(TradePortBuildingData tradeData)
        {
            GameObject obj = AssetBundleLoad.Instance.CreateGameObject(TradeShipPanelController.GUI_PATH);

            TradeShipPanelController controller = LSharpHelper.GetLSharp<TradeShipPanelController>(obj);
            controller.Init(tradeData);
        }

        GameObject lBtn;
        GameObject rBtn;

        int pageIndex;
        List<TradeShipPageController> pageList = new List<TradeShipPageController>();
        List<int> shipIdList = new List<int>();
        List<TradeShipPageNum> numList = new List<TradeShipPageNum>();

        public TradeShipPanelController(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;

            #region 船台翻页
            TradeShipPageController page = LSharpHelper.GetLSharp<TradeShipPageController>(mBehavior.GetCtrl("ShipPrefab"));
            pageList.Add(page);

            // Clones the prefab page as a sibling so the two pages can trade front and back roles;
            // the next line raises the first page's depth so it starts in front.
            GameObject obj = NGUITools.AddChild(page.transform.parent.gameObject, page.gameObject);
            page = LSharpHelper.GetLSharp<TradeShipPageController>(obj);
            pageList.Add(page);

            pageList[0].GetComponent<UIPanel>().depth++;
            #endregion

            #region 翻页按钮
            lBtn = mBehavior.GetCtrl("L_Btn");
            rBtn = mBehavior.GetCtrl("R_Btn");
            EventDelegate.Add(mBehavior.GetBtn("L_Btn").onClick, OnLeftClick);
            EventDelegate.Add(mBehavior.GetBtn("R_Btn").onClick, OnRightClick);
            #endregion

            #region 页码
            shipIdList = ShipyardManager.Instance.GetIdList();

            UIGridEx grid = mBehavior.GetChildComponent<UIGridEx>("PageNumGrid");
            grid.onInitializeItem = OnInitializePageNum;
            grid.Resize(shipIdList.Count, false);

            // Relies on the Resize above having filled numList through OnInitializePageNum.
            numList[0].SetSelect();
            #endregion

            PlayStartAnim();
        }

        public void Init(TradePortBuildingData tradeData)
        {
            Data = tradeData;
        }

        public void BuildShip(int id)
        {
            SocketNetCommand cmd = new SocketNetCommand(21064, (JsonValue json) =>
            {
                // The cost is charged only after the server replies, using the config's CreateCost
                // for the id that was sent.
                RewardManager.Instance.ProcessCurrency(null, TradeShipManager.Instance.GetConfig(id).CreateCost);
                Data.RefreshpShipInfo(json.Get("portInfo"));

                this.GetComponent<UIComponent>().End();
            });

            cmd.AddField("buildId", Data.Id);
            cmd.AddField("shipId", id);
            cmd.AddField("operateTime", GameManager.GetInstance().GetCurrentTime());

            SocketDelayManager.Instance.SendDelay(cmd);
        }

        #region 页面控制
        public override void OnDestroy()
        {
            base.OnDestroy();
            Instance = null;
        }

        private void PlayStartAnim()
        {
            // Loads the second ship on the front page and the first ship on the back, then steps
            // left. With ids [a, b, ...], the panel opens by flipping from b to a and ends with
            // pageIndex 0. This needs at least two ship ids.
            pageList[0].Init(shipIdList[1]);
            pageList[1].Init(shipIdList[0]);
            pageIndex = 1;

            OnLeftClick();
        }

        private void Swap()
        {
            // Reversing the two-element list swaps the front and back pages after a flip.
            pageList.Reverse();
        }

        private void OnInitializePageNum(GameObject obj, int index)
        {
            TradeShipPageNum numCtrl = LSharpHelper.GetLSharp<TradeShipPageNum>(obj);
            numCtrl.Init(shipIdList[index], index);
            numList.Add(numCtrl);
        }

        private void PageBtnActive()
        {
            lBtn.SetActive(pageIndex > 0);
            // With 5 ships, pageIndex 0 hides only the left button and pageIndex 4 hides only the
            // right one.
            rBtn.SetActive(pageIndex + 1 < shipIdList.Count);
        }

        private void OnLeftClick()
        {
            if (!turnEnable)
            {
                return;
            }

            if (pageIndex <= 0)
            {
                return;
            }

            pageIndex--;
            numList[pageIndex].SetSelect();

            PageBtnActive();
            pageList[1].Init(shipIdList[pageIndex]);
            TurnRight();
        }

        protected void TurnRight()
        {
            // Cleared before the animation and set again only in the last completion callback, so
            // clicks made during the two halves are dropped.
            turnEnable = false;
            pageList[1].Normal();
            pageList[0].TurnRight(false, 0.3f, delegate()
            {
                pageList[1].TurnRight(true, 0.3f, delegate()
                {
                    Swap();
                    turnEnable = true;
                });
            });
        }

        private void OnRightClick()
        {
            if (!turnEnable)
            {
                return;
            }

            if (pageIndex + 1 >= shipIdList.Count)
            {
                return;
            }

            pageIndex++;
            numList[pageIndex].SetSelect();

            PageBtnActive();
            pageList[1].Init(shipIdList[pageIndex]);
            TurnLeft();
        }

        private void TurnLeft()
        {
            turnEnable = false;
            pageList[1].Normal();
            pageList[0].TurnLeft(false, 0.15f, delegate()
            {
                pageList[1].TurnLeft(true, 0.15f, delegate()
                {
                    Swap();
                    turnEnable = true;
                });
            });
        }

        /// <summary>
        /// Jumps straight to index i without passing through the pages in between. From pageIndex
        /// 1, Select(4) loads ship 4 on the back page and calls TurnLeft, while Select(0) calls
        /// TurnRight. It does not check turnEnable, so callers must.
        /// </summary>
        public void Select(int i)
        {
            pageList[1].Init(shipIdList[i]);
            if (i > pageIndex)
            {
                TurnLeft();
            }
            else
            {
                TurnRight();
            }

            pageIndex = i;

            PageBtnActive();
        }

        bool turnEnable = true;

        public bool TurnEnable()
        {
            return turnEnable;
        }
        #endregion
    }
}
