/*
 * Bridges to an Android picture plugin that takes or picks a photo and crops it, then handles the
 * cropped result. Start creates the plugin instance, and OnPhoto and OnAlbumClick ask it to begin.
 * AfterPictureCut receives the image as a Base64 string, saves it under a new random file name,
 * sets it as the player's icon, uploads it to the configured icon URL and ends the hosting UI
 * component.
 */
using System;
using UnityEngine;

namespace Base
{
    public class PictureCut : MonoBehaviour
    {
        private const int CROP_X = 300;
        private const int CROP_Y = 300;
        private const int ASPECT_X = 1;
        private const int ASPECT_Y = 1;
        private const int QUALITY = 100;
        private const int SIZE = 104;

        private AndroidJavaObject jo;
        private String SAVEPATH;
        private String iconTex;
        private String CONTENTTYPE = "image/jpeg";

        private String PARAMNAME = "file"; 

        private string _openPhotoFunctionName = "startPicCut";
        private string _selectPhotoFunctionName = "startPicSel";

        private void Start()
        {
            // The engine allows no persistentDataPath while the component is being constructed.
            SAVEPATH = Application.persistentDataPath + "/PlayerIcon/";
            // The plugin is there on Android only, as OnPhoto and OnAlbumClick check.
            if (jo == null && Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaClass jc = new AndroidJavaClass("com.galrotra.boi.PluginPicCut");
                // The six arguments are the object's name, the 300 by 300 crop size, the 1:1
                // aspect and quality 100, in that order.
                this.jo = jc.CallStatic<AndroidJavaObject>("getInstance",new System.Object[6] { gameObject.name, CROP_X, CROP_Y, ASPECT_X, ASPECT_Y, QUALITY });
            }
        }

        public void OnPhoto()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                if (jo != null)
                {
                    jo.Call(_openPhotoFunctionName);
                }
            }
        }

        public void OnAlbumClick()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                if (jo != null)
                {
                    jo.Call(_selectPhotoFunctionName);
                }
            }
        }

        public void AfterPictureCut(string result)
        {
            iconTex = result;
            // Guid format N gives 32 hex digits without hyphens, so every saved icon gets a fresh
            // name ending in .png.
            String filename = Guid.NewGuid().ToString("N") + ".png";
            // FromBase64String throws FormatException on malformed input, before anything is saved
            // or assigned as the icon.
            byte[] bytes = Base64StrToBytes(result);
            PlayerIconManager.Instance.curIconStr = filename;
            PicFileOper.SaveIcon(filename, bytes);

            PlayerInfo.GetInstance().SetIcon(filename);

            String ftpPath = GameConfigValuesManager.Instance.GetStrValue("playerIconUploadUrl");
            // The local path is the full writable path, or an empty string if the file is missing.
            // The remote path is the configured URL, a slash and the file name, and
            // PlayerIconManager.OnSetIcon runs after a successful upload.
            PicUpload.Instance.UploadFile(PicFileOper.GetFileFullName(filename), ftpPath + "/" + filename, PlayerIconManager.Instance.OnSetIcon);

            GetComponent<UIComponent>().End();
        }

        public byte[] Base64StrToBytes(string base64)
        {
            byte[]arr = System.Convert.FromBase64String(base64);
            return arr;
        }
    }

}
