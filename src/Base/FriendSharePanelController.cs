/*
 * Displays a given texture with text in a share panel and, once the player is logged in to
 * Facebook, saves the image as a JPG, uploads it after a one-second delay, and then shares the
 * text with its download URL. The static texNames and upTextCount are shared by all panels: a file
 * name is handled only once, and when the count of pending uploads reaches zero every recorded
 * file is deleted.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Base
{
    public class FriendSharePanelController : LMonoBehaviour
    {
        private const string GUI_PATH = "FriendSharePanel";

        private UITexture uiTex;
        private UILabel label;

        private Texture2D mTex;

        public FriendSharePanelController(LSharpBehavior lsb)
            : base(lsb)
        {
            uiTex = lsb.GetTexture("Texture");
            label = lsb.GetLabel("Content");
            lsb.GetLabel("Share_Label").text = LanguageTool.GetText("facebook_share_btn");
            EventDelegate.Add(lsb.GetBtn("ShareBtn").onClick, OnShareClick);
        }

        /// <summary>
        /// Instantiates the panel prefab, fetches its controller and fills it.
        /// </summary>
        public static void Create(Texture2D tex, string content, string fileName)
        {
            GameObject obj = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
            FriendSharePanelController ctrl = LSharpHelper.GetLSharp<FriendSharePanelController>(obj);
            ctrl.Init(tex, content, fileName);
        }

        private void Init(Texture2D tex, string content, string fileName)
        {
            // Pushes pending pixel changes to the GPU without recalculating mipmaps, before the
            // texture is displayed.
            tex.Apply(false);
            mTex = tex;
            uiTex.mainTexture = tex;
            UIHelper.AdaptiveSprite(uiTex, 760, 468);
            label.text = JsonUtility.UnEscapeJavascriptString(content);
            file = fileName;
        }

        private void OnShareClick()
        {
            // When not logged in, this click only starts the login; the share runs on a later
            // click.
            if (MobileSDK.IsFbLoggedIn())
            {
                OnShare();
            }
            else
            {
                MobileSDK.FbLogin();
            }
        }


        static List<string> texNames = new List<string>();
        string file;
        private void OnShare()
        {
            // texNames is static and never emptied, so a file name that was shared once is ignored
            // for the rest of the run.
            if (texNames.Contains(file))
            {
                return;
            }

            texNames.Add(file);

            PicFileOper.SaveIcon(file, mTex.EncodeToJPG());
            // Counts pending uploads across all panels; DelSuccess decrements the count.
            ++upTextCount;
            GameManager.GetInstance().StartCoroutine(UploadDelayFile());
        }

        static int upTextCount;

        IEnumerator UploadDelayFile()
        {
            // Waits one second after the file is written before uploading.
            yield return new WaitForSeconds(1);

            // Text and URL are read before the upload starts, so the callback does not depend on
            // this panel's state.
            string shareText = label.text;
            string shareUrl = GlobalFormat.GetDownloadUrl(file);
            PicUpload.Instance.UploadFile(PicFileOper.GetFileFullName(file), GlobalFormat.GetUploadUrl(file), () =>
            {
                DelSuccess();
                // Shares the download link only once the upload has finished.
                MobileSDK.Share(shareText, shareUrl);
            });

            BJDebug.Log("----PicUpload upload:" + GlobalFormat.GetDownloadUrl(file));
        }

        private void DelSuccess()
        {
            BJDebug.Log("----PicUpload upload success!!!------------------");
            --upTextCount;

            // Deletes every recorded file once no upload is pending, including files deleted on
            // earlier passes.
            if (upTextCount <= 0)
            {
                for (int n = 0; n < texNames.Count; ++n )
                {
                    PicFileOper.DelIcon(texNames[n]);
                }
            }
        }
    }
}
