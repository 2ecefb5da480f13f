/*
 * Builds a popup of buttons from itemList, with one grid cell per EnumBtnItem, placed at a UI
 * world position and flipped so it stays on screen. A subclass fills itemList and then calls
 * InitPanel, which sizes the background and the grid. The grid's item callback then labels each
 * cell and wires its click to the item. The optional close callback runs when the panel is
 * destroyed.
 */
using UnityEngine;

namespace Base
{
    public class BtnGridController : FlipPanelController
    {
        private const string GUI_PATH = "BtnGridPanel";

        protected UIGridEx btnGrid;
        private int bgHeight;
        private UISprite bg;

        /// <summary>
        /// Stored by InitPanel and invoked from OnDestroy after the base cleanup.
        /// </summary>
        private SystemDelegate.VoidDelegate OnClose;

        protected System.Collections.Generic.List<EnumBtnItem> itemList = new System.Collections.Generic.List<EnumBtnItem>();

        public BtnGridController(LSharpBehavior behavior) : base(behavior)
        {
            point = mBehavior.GetCtrl("Point").transform;

            bg = mBehavior.GetSprite("BG");
            // Background height for a single button; InitPanel grows the background from this base
            // value.
            bgHeight = bg.height;

            btnGrid = mBehavior.GetCtrl("BtnGrid").GetComponent<UIGridEx>();
            btnGrid.onInitializeItem = OnInitialiseItem;
        }

        protected static T Create<T>() where T : BtnGridController
        {
            var guiObj = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
            T lsharp = LSharpHelper.AddLSharp<T, LSharpBehavior>(guiObj, true);

            return lsharp;
        }

        protected void InitPanel(Vector3 uiWorldPos, SystemDelegate.VoidDelegate onClose = null, bool rotateRight = false, bool rotateDown = false)
        {
            OnClose = onClose;

            // Adds one cell height for each extra item. With a base of 100, three items and a
            // cellHeight of -60, the height becomes 100 + 2 * 60 = 220. Abs stops a negative cell
            // height from shrinking the background.
            bg.height = bgHeight + (itemList.Count - 1) * (int)Mathf.Abs(btnGrid.Grid.cellHeight);
            btnGrid.Resize(itemList.Count, false);

            StartCoroutine(_FlipPanel(uiWorldPos,
                (Vector3 rotate) =>
                {
                    btnGrid.transform.localEulerAngles = rotate;
                    // When the panel is flipped vertically, the grid is rotated 180 degrees on x,
                    // so it lays out from the bottom pivot instead of the top.
                    btnGrid.Grid.pivot = (rotate.x == 0) ? UIWidget.Pivot.Top : UIWidget.Pivot.Bottom;
                    btnGrid.Grid.Reposition();
                }, rotateRight, rotateDown));
        }

        protected void OnInitialiseItem(GameObject obj, int index)
        {
            UILabel nameLabel = UIHelper.FindChildDeep(obj, "BtnName").GetComponent<UILabel>();
            UIHelper.SetGreenBtnLabel(nameLabel);
            // index follows itemList order because InitPanel resized the grid to itemList.Count.
            nameLabel.text = LanguageManager.GetInstance().GetText(itemList[index].LanguageKey);
            EventDelegate.Add(obj.GetComponent<UIButton>().onClick, itemList[index].OnItemClick);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            if (OnClose != null)
            {
                OnClose();
            }
        }
    }
}
