/*
 * Shows a player portrait either as a built-in sprite or as a texture. Create instantiates the
 * prefab under a parent and wires an optional click callback. Set and SetFbIcon register the
 * controller with PlayerIconManager and, when the icon string changes, either use a numeric string
 * as a sprite name or ask the manager to load an image. SetDefault, SetTex, SetIcon and the byte
 * overload of SetFbIcon switch between the sprite child and the texture child. Every setter
 * returns early and sets IsClear once the behaviour or its object is gone.
 */
using System.Text.RegularExpressions;
using UnityEngine;

namespace Base
{
    public class PlayerIconController : LMonoBehaviour
    {
        private const string GUI_PATH = "IconPrefab";

        UIButton btn;
        UISprite iconSprite;
        UITexture iconTex;
        UISprite iconFg;

        public bool IsClear = false;//当中间过程中，已被销毁

        public PlayerIconController(LSharpBehavior behavior)
            : base(behavior)
        {
            btn = mBehavior.GetComponent<UIButton>();
            iconSprite = mBehavior.GetSprite("Icon_Sprite");
            iconTex = mBehavior.GetTexture("Icon_Tex");
        }

        public static PlayerIconController Create(GameObject parent, SystemDelegate.VoidDelegate onIconClick = null)
        {
            GameObject iconObj = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);

            UIHelper.ResetTransform(iconObj, parent, true);
            PlayerIconController iconCtrl = LSharpHelper.GetLSharp<PlayerIconController>(iconObj);
            iconCtrl.Init(onIconClick);

            return iconCtrl;
        }

        public string GpID { get; private set; }
        public string IconStr { get; private set; }

        public void Init(SystemDelegate.VoidDelegate onIconClick)
        {
            if (onIconClick != null)
            {
                EventDelegate.Add(btn.onClick, () =>
                {
                    onIconClick();
                });
            }
            else
            {
                // Without a callback, both the button and its collider are disabled, so the icon
                // ignores clicks.
                btn.enabled = false;
                mBehavior.GetComponent<BoxCollider>().enabled = false;
            }
        }


        public void Set(string gpId, string newIconStr)
        {
            // Catches calls that arrive after the icon was destroyed; IsClear records this for the
            // caller.
            if (this.mBehavior == null || this.gameObject == null)
            {
                IsClear = true;
                return;//当中间过程中，该ICON已被销毁，会略过
            }
            GpID = gpId;
            PlayerIconManager.Instance.AddIconCtr(this);
            // Reloads only when the string changes; the manager registration above still happens
            // on every call.
            if (IconStr != newIconStr)
            {
                IconStr = newIconStr;
                this.Refresh();
            }
        }


        private void Refresh()
        {
            // A numeric string such as "3" is used directly as a sprite name; any other string is
            // handed to the manager to load as a Player icon.
            if (IsInt(IconStr))
            {
                SetDefault(IconStr);
            }
            else
            {
                PlayerIconManager.Instance.LoadIcon(this, PlayerIconType.Player);
            }
        }


        public void SetFbIcon(string newIconStr)
        {
            if (this.mBehavior == null || this.gameObject == null)
            {
                IsClear = true;
                return;//当中间过程中，该ICON已被销毁，会略过
            }
            PlayerIconManager.Instance.AddFbCtr(this);
            // Loads through the manager as PlayerIconType.FbPlayer, and only when the string
            // changed.
            if (IconStr != newIconStr)
            {
                IconStr = newIconStr;
                PlayerIconManager.Instance.LoadIcon(this, PlayerIconType.FbPlayer);
            }
        }

        public void SetDefault(string IconStr)
        {
            if (this.mBehavior == null || this.gameObject == null)
            {
                IsClear = true;
                return;//当中间过程中，该ICON已被销毁，会略过
            }
            iconSprite.spriteName = IconStr;
            iconSprite.gameObject.SetActive(true);
            iconTex.gameObject.SetActive(false);
        }

        public void SetTex(Texture tex)
        {
            if (this.mBehavior == null || this.gameObject == null)
            {
                IsClear = true;
                return;//当中间过程中，该ICON已被销毁，会略过
            }
            iconSprite.gameObject.SetActive(false);
            iconTex.gameObject.SetActive(true);
            iconTex.mainTexture = tex;
        }

        public void SetIcon(string gpId, string iconStr, byte[] bytes)
        {
            if (this.mBehavior == null || this.gameObject == null)
            {
                IsClear = true;
                return;//当中间过程中，该ICON已被销毁，会略过
            }
            GpID = gpId;
            IconStr = iconStr;
            iconSprite.gameObject.SetActive(false);
            iconTex.gameObject.SetActive(true);
            // The size given here is only a starting point; LoadImage resizes the texture to the
            // decoded image.
            Texture2D tex2d = new Texture2D(iconTex.width, iconTex.height, TextureFormat.RGB24, false);
            tex2d.LoadImage(bytes);
            tex2d.Apply();
            iconTex.mainTexture = tex2d;
        }

        public void SetFbIcon(string iconStr, byte[] bytes)
        {
            if (this.mBehavior == null || this.gameObject == null)
            {
                IsClear = true;
                return;//当中间过程中，该ICON已被销毁，会略过
            }
            IconStr = iconStr;
            iconSprite.gameObject.SetActive(false);
            iconTex.gameObject.SetActive(true);
            Texture2D tex2d = new Texture2D(iconTex.width, iconTex.height, TextureFormat.RGB24, false);
            tex2d.LoadImage(bytes);
            tex2d.Apply();
            iconTex.mainTexture = tex2d;
        }

        public override void OnDestroy()
        {
            // Marks the icon as cleared so callers holding this controller can tell it is gone.
            IsClear = true;
            base.OnDestroy();
        }

        public static bool IsInt(string value)
        {
            // Accepts an optional sign followed by digits; for example, "42" and "-7" pass and
            // "a1" fails.
            return Regex.IsMatch(value, @"^[+-]?\d*$");
        }




    }

}
