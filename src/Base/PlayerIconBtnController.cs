/*
 * Shows a button grid for changing the player icon. The default option is always offered, and the
 * explorer option only when PlayerIconController.IsInt rejects the current icon string. A single
 * panel is kept in CreateInClickObjPosPanel.Instance and re-initialized at each click position.
 */
using UnityEngine;
using System.IO;

namespace Base
{
    public class PlayerIconBtnController : BtnGridController
    {
        private PictureCut picctr;
        public PlayerIconBtnController(LSharpBehavior behavior): base(behavior) 
        {
            itemList.Add(new EnumBtnItem("player_info_icon_default", OnDefaultClick));
            if (!PlayerIconController.IsInt(PlayerInfo.GetInstance().GetIcon()))
            {
                itemList.Add(new EnumBtnItem("player_info_icon_explorer", OnExplorerClick));
            }
            // A PictureCut is attached to this panel's object; OnPhotoClick and OnAlbumClick pass
            // straight through to it.
            picctr = gameObject.AddComponent<PictureCut>();
        }

        public static void Create(Vector3 uiWorldPos, SystemDelegate.VoidDelegate onClose)
        {
            if (CreateInClickObjPosPanel.Instance == null)
            {
                // A panel is created only when none exists. The shared slot is typed as the base
                // class, hence the cast that follows.
                CreateInClickObjPosPanel.Instance = BtnGridController.Create<PlayerIconBtnController>();
            }
            ((PlayerIconBtnController)CreateInClickObjPosPanel.Instance).Init(uiWorldPos, onClose);
        }

        public void Init(Vector3 uiWorldPos, SystemDelegate.VoidDelegate onClose)
        {
            InitPanel(uiWorldPos, onClose, false, false);
        }

        private void OnPhotoClick()
        {
            picctr.OnPhoto();
        }

        private void OnAlbumClick()
        {
            picctr.OnAlbumClick();
        }

        private void OnDefaultClick()
        {
            // The menu is ended before the next panel opens.
            GetComponent<UIComponent>().End();
            SystemIconController.Create();
        }

        private void OnExplorerClick()
        {
            // Nothing happens if the current icon's file is not in the writable path.
            if (!PicFileOper.IsContainsIcon(PlayerInfo.GetInstance().GetIcon()))
            {
                return;
            }
            GetComponent<UIComponent>().End();
            PlayerIconExplorerController.Create(PlayerInfo.GetInstance().GetIcon());
        }
    }
}
