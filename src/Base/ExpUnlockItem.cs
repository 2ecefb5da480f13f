/*
 * One cell of the unlock grid. SetBuild makes it a building with an optional count and new marker,
 * and SetRes makes it a resource. Each call stores id and isBuild, and the press handler uses them
 * to choose which detail popup to open while the press is held and to close it on release. A
 * perform id of -1 hides the cell and turns presses off. cellScale keeps the first child's
 * starting scale so it can be restored after a cell was hidden.
 */
using UnityEngine;

namespace Base
{
    public class ExpUnlockItem : LMonoBehaviour
    {
        private UISprite resIcon;
        private UISprite buildIcon;
        private GameObject newObj;
        private UILabel nameLabel;
        private int id;
        private bool isBuild;
        private Vector3 cellScale;

        public ExpUnlockItem(LSharpBehavior behavior) : base(behavior)
        {
            resIcon = behavior.GetSprite("ResIcon");
            buildIcon = behavior.GetSprite("BuildIcon");
            nameLabel = behavior.GetLabel("NameLabel");
            newObj = behavior.GetCtrl("New");
            // Taken once, before any SetBuild call can set this scale to zero.
            cellScale = transform.GetChild(0).localScale;
            UIEventListener.Get(gameObject).onPress =OnIconPress;
        }

        public void SetBuild(int performId, int num, bool isNew)
        {
            id = performId;
            if (performId == -1)
            {
                // Hides the cell by shrinking its first child instead of deactivating it. isBuild
                // and the icons are left as they were.
                transform.GetChild(0).localScale = Vector3.zero;
                return;
            }

            transform.GetChild(0).localScale = cellScale;
            isBuild = true;
            buildIcon.gameObject.SetActive(true);
            resIcon.gameObject.SetActive(false);
            buildIcon.spriteName = performId.ToString();
            UIHelper.AdaptiveSprite(buildIcon);
            string str = string.Empty;
            // A count is shown only from 2 to 998. A single building, or 999 and above, shows no
            // text.
            if (num > 1 && num < 999)
            {
                str += string.Format("X{0}", num);
            }
            nameLabel.text = str;
            newObj.SetActive(isNew);
        }

        /// <summary>
        /// Shows the detail popup while the press is held and hides it on release.
        /// </summary>
        private void OnIconPress(GameObject obj, bool isPress)
        {
            if (id == -1)
            {
                return;
            }

            if (isPress)
            {
                if (isBuild)
                {
                    ItemDetailController.ShowBuildDetail(gameObject, id);
                }
                else
                {
                    ItemDetailController.ShowResDetail(gameObject, id, ItemDetailController.ItemDetailType.Warehouse);
                }
            }
            else
            {
                ItemDetailController.Hide();
            }
        }

        /// <summary>
        /// isBuild is reset here, so a cell reused after SetBuild opens resource details.
        /// </summary>
        public void SetRes(int resId)
        {
            id = resId;
            isBuild = false;
            transform.GetChild(0).localScale = cellScale;
            buildIcon.gameObject.SetActive(false);
            resIcon.gameObject.SetActive(true);
            resIcon.spriteName = GlobalFormat.KnapsackItemFormat(id);
            nameLabel.text = string.Empty;
        }
    }
}
