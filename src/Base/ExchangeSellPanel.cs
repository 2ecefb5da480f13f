/*
 * Implements the sell tab of the exchange panel as rows of shelves that hold one GoodsItem per
 * slot. Init builds the slots once from the building data and subscribes to its cell-change and
 * add events. Each item's callbacks ask for confirmation or input first and then forward the
 * action to the master panel. Clear removes the data subscriptions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Base {
    public class ExchangeSellPanel : ExchangeTabPanel {
        private UIGrid grid;
        private GameObject shelfObj;
        private List<GoodsItem> itemList = new List<GoodsItem>();

        protected override void Init(LSharpBehavior behavior) {
            base.Init(behavior);
            infoRoot = behavior.GetCtrl("Info_Sell");
            // Activated here only for setup; OnAwake closes the tab right after Init.
            infoRoot.SetActive(true);
            grid = behavior.GetGrid("Info_Sell_Grid");
            shelfObj = behavior.GetCtrl("ShelfItem");
            InitCell();

            data.onCellChange += OnCellChange;
            data.onAdd += OnAdd;
        }

        private void InitCell() {
            UIGrid useGrid = null;
            int i = 0;
            // Every third slot starts a new shelf cloned from shelfObj. Existing cells fill the
            // slots first, then empty slots up to MaxQueue. Example: 4 cells and MaxQueue 8 create
            // shelves at slots 0, 3 and 6, holding 3, 3 and 2 items. The second loop keeps filling
            // the last shelf when i is not a multiple of 3.
            foreach (ExchangeBuildingData.Cell cell in data.CellList) {
                if (i % 3 == 0) {
                    GameObject shelfTemp = NGUITools.AddChild(grid.gameObject, shelfObj);
                    shelfTemp.SetActive(true);
                    useGrid = shelfTemp.GetComponentInChildren<UIGrid>();
                }
                AddGoodsItem(useGrid.gameObject, cell);
                useGrid.Reposition();
                i++;
            }
            for (; i < data.build.config.MaxQueue; i++) {
                if (i % 3 == 0) {
                    GameObject shelfTemp = NGUITools.AddChild(grid.gameObject, shelfObj);
                    shelfTemp.SetActive(true);
                    useGrid = shelfTemp.GetComponentInChildren<UIGrid>();
                }
                AddGoodsItem(useGrid.gameObject, null);
                useGrid.Reposition();
            }
            grid.Reposition();
        }

        private void OnCellChange() {
            int i = 0;
            // itemList is in the same order as CellList, so cells are matched to items by
            // position. Cells beyond the built items are skipped.
            foreach (ExchangeBuildingData.Cell cell in data.CellList) {
                if (i < itemList.Count) {
                    itemList[i].Refresh(cell);
                }
                i++;
            }
        }

        private void AddGoodsItem(GameObject parent, ExchangeBuildingData.Cell cell) {
            GoodsItem item = GoodsItem.Create(parent, cell);
            itemList.Add(item);
            item.onUnlock = OnUnlock;
            item.onPut = OnPut;
            item.onCanelSold = OnCanelSell;
            item.onGetCoin = OnGetCoin;
        }


        public override void Open() {
            infoRoot.SetActive(true);
            master.Title = LanguageTool.GetText(LanguageExchangeKeys.exchange_title_sell);
        }

        public override void Close() {
            infoRoot.SetActive(false);
        }

        #region GoodsItem Event
        private void OnUnlock(int columnId) {
            ConfirmDlg.CreateConfirm(go => {
                master.OnUnlock(columnId);
            }, null, LanguageTool.GetText(LanguageExchangeKeys.exchange_unlock, data.GetCell(columnId).Diamond));
        }

        private void OnPut(int columnId) {
            // The put-away panel reports the chosen type, amount and price, and these are
            // forwarded with this slot's column id.
            PutawayPanelController.Create(data.build).onPutBtnClick = (resId, num, price) => {
                master.OnPutaway(columnId, resId, num, price);
            };
        }

        private void OnCanelSell(int columnId) {
            // Cancelling goes ahead only if the warehouse has space for the listed item. The cost
            // shown is CanelSoldDiamond of item type 102, the type the exchange panel counts as
            // diamonds.
            if (WarehouseManager.Instance.CheckSpace(data.GetCell(columnId).Item,true)) {
                CostInfo sellCost = new CostInfo();
                sellCost.AddItem(KnapsackItem.Create(102, data.CanelSoldDiamond));
                BuyPanelController.Create(LanguageTool.GetText(LanguageExchangeKeys.exchange_cancel_tip), sellCost, () => {
                    master.OnCanelSell(columnId);
                });
            }
            
        }

        private void OnGetCoin(int columnId) {
            master.OnGetCoin(columnId);
        }

        private void OnAdd(ExchangeBuildingData.Cell cell) {
            foreach (var item in itemList) {
                // Reuses the first hidden item for the new cell; if every item is visible, the
                // cell is not shown.
                if (!item.gameObject.activeSelf) {
                    item.gameObject.SetActive(true);
                    item.Refresh(cell);
                    break;
                }
            }
        }
        #endregion

        public override void Clear() {
            base.Clear();
            data.onAdd -= OnAdd;
            data.onCellChange -= OnCellChange;
        }
    }

}
