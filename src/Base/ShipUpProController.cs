/*
 * Displays a ship attribute value and, optionally, the next-level value. The single-argument
 * Refresh hides the "Next" node, and the two-argument Refresh shows it and fills both labels.
 */
using UnityEngine;
namespace Base {

    /// <summary>
    /// 船舶当前属性和下一级属性
    /// </summary>
    public class ShipUpProController : LMonoBehaviour
    {
        private UILabel valueLabel;

        private GameObject nextObj;

        private UILabel nextLabel;

        public ShipUpProController(LSharpBehavior behavior) : base(behavior)
        {
            valueLabel = mBehavior.GetLabel("Value");

            nextObj = mBehavior.GetCtrl("Next");

            nextLabel = mBehavior.GetLabel("Next_Value");

        }

        /// <summary>
        /// 仅显示当前属性
        /// </summary>
        public void Refresh(string value)
        {
            nextObj.SetActive(false);

            valueLabel.text = value;
        }

        /// <summary>
        /// 显示当前属性和下一级属性
        /// </summary>
        public void Refresh(string value, string nextValue)
        {
            nextObj.SetActive(true);
            valueLabel.text = value;
            nextLabel.text = nextValue;
        }
    }
}
