/*
 * Destroys its own game object as soon as it is constructed. OnBtnClick toggles the active state
 * of the main UI if that instance exists, otherwise of the world map, and does nothing when
 * neither exists.
 */
using UnityEngine;

namespace Base
{
    public class SpecialBtn : LMonoBehaviour
    {
        public SpecialBtn(LSharpBehavior behavior) : base(behavior)
        {
            // DestroyImmediate removes the object within this constructor call rather than at the
            // end of the frame.
            Object.DestroyImmediate(gameObject);
        }

        private void OnBtnClick()
        {
            if (MainUIController.Instance != null)
            {
                var active = MainUIController.Instance.gameObject.activeInHierarchy;
                MainUIController.Instance.gameObject.SetActive(!active);
            }
            else if (WorldMapController.Instance != null)
            {
                var active = WorldMapController.Instance.gameObject.activeInHierarchy;
                WorldMapController.Instance.gameObject.SetActive(!active);
            }
        }
    }
}
