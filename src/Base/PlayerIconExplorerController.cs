/*
 * Displays a stored icon file in a panel. Create reuses the open instance or instantiates the
 * panel prefab, and then Init decodes the file's bytes into a new texture sized like the
 * UITexture.
 */
using UnityEngine;

namespace Base
{
    public class PlayerIconExplorerController : LMonoBehaviour
    {
        public static PlayerIconExplorerController Instance { get; private set; }

        private const string GUI_PATH = "PlayerIconExplorerPanel";

        private UITexture Icon;

        public static void Create(string icon)
        {
            if (Instance != null)
            {
                Instance.Init(icon);
            }
            else
            {
                GameObject go = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
                PlayerIconExplorerController ctr = BaseBehavior.GetControllerObj<PlayerIconExplorerController>(go);
                ctr.Init(icon);
            }
        }

        public PlayerIconExplorerController(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;

            Icon = mBehavior.GetTexture("Icon");
        }

        public void Init(string icon)
        {
            Texture2D loadTexture = new Texture2D(Icon.width, Icon.height, TextureFormat.RGB24, false);
            // LoadImage decodes PNG or JPEG data and resizes the texture to the image, so the
            // initial size only stands if decoding fails.
            loadTexture.LoadImage(PicFileOper.GetIcon(icon));
            Icon.mainTexture = loadTexture;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Cleared so that the next Create builds a fresh panel instead of reusing a destroyed
            // one.
            Instance = null;
        }
    }
}
