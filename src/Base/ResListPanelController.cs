/*
 * Base for panels that list resources above a cost row and a confirm button. The constructor
 * caches the widgets, styles the labels and hides the warehouse icon. Create instantiates the
 * shared prefab for subclasses. The protected fields and onBtnClick are left for subclasses to
 * fill.
 */
using UnityEngine;

namespace Base
{
    public class ResListPanelController : LMonoBehaviour
    {
        private const string GUI_PATH = "ResListPanel";

        protected UILabel title;
        protected UILabel content;

        protected UIGridEx resGrid;

        protected UISprite warehouseIcon;
        protected UITable costTable;
        protected UILabel costNum;
        protected UILabel costLabel;

        protected UIButton confirmBtn;
        protected UILabel btnLabel;

        protected SystemDelegate.VoidDelegate onBtnClick;


        public ResListPanelController(LSharpBehavior behavior) : base(behavior)
        {
            title = mBehavior.GetLabel("Title");
            UIHelper.SetDarkGreenLabel(title);

            content = mBehavior.GetLabel("Content");
            UIHelper.SetBrownLabel(content);

            resGrid = mBehavior.GetChildComponent<UIGridEx>("ResGrid");
            // The grid calls OnInitializeResItem for each cell, so a subclass fills cells by
            // overriding that method.
            resGrid.onInitializeItem = OnInitializeResItem;


            warehouseIcon = mBehavior.GetSprite("WarehouseIcon");
            // The warehouse icon starts hidden, and only a subclass can show it.
            warehouseIcon.gameObject.SetActive(false);
            costTable = mBehavior.GetTabel("CostTable");
            costNum = mBehavior.GetLabel("Cost_Num");
            UIHelper.SetGreenBtnLabel(costNum);
            costLabel = mBehavior.GetLabel("Cost_Label");
            UIHelper.SetGreenBtnLabel(costLabel);
            btnLabel = mBehavior.GetLabel("Confirm_Label");
            UIHelper.SetGreenBtnLabel(btnLabel);
            
            confirmBtn = mBehavior.GetBtn("ConfirmBtn");
        }

        protected static GameObject Create()
        {
            // Every subclass shares this one prefab, so all of them rely on the same child node
            // names.
            return AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
        }

        /// <summary>
        /// Empty here, so the grid cells stay as laid out in the prefab unless a subclass overrides
        /// this.
        /// </summary>
        protected virtual void OnInitializeResItem(GameObject obj, int index)
        {

        }

        
    }
}
