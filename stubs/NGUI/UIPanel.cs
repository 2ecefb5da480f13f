// Stands in for NGUI's UIPanel, UIDrawCall and UIRoot: a panel keeps depth, alpha, sorting order and its clip region.
using UnityEngine;

public class UIDrawCall
{
    public enum Clipping { None, TextureMask, SoftClip, ConstrainButDontClip }
}

public class UIRoot : MonoBehaviour
{
    public int manualHeight = 720;

    // Virtual pixels per screen pixel.
    public float pixelSizeAdjustment { get { return Screen.height > 0 ? (float)manualHeight / Screen.height : 1f; } }
}

public class UIPanel : MonoBehaviour
{
    public delegate void OnClippingMoved(UIPanel panel);

    public float alpha = 1f;
    public int depth;
    public int sortingOrder;
    public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
    public Vector4 baseClipRegion;
    public Vector2 clipSoftness = new Vector2(4f, 4f);
    public OnClippingMoved onClipMove;
    [SerializeField] Vector2 mClipOffset;

    // Drawing is not modelled: there is nothing to rebuild.
    public void Refresh() { }

    public Transform cachedTransform { get { return transform; } }
    public GameObject cachedGameObject { get { return gameObject; } }

    // Moving the clip fires onClipMove, as the panel's content then shows another part.
    public Vector2 clipOffset
    {
        get { return mClipOffset; }
        set
        {
            if (mClipOffset == value) return;
            mClipOffset = value;
            if (onClipMove != null) onClipMove(this);
        }
    }

    // The clip region in the panel's space: centre x, y, then width and height.
    public Vector4 finalClipRegion
    {
        get { return new Vector4(baseClipRegion.x + mClipOffset.x, baseClipRegion.y + mClipOffset.y, baseClipRegion.z, baseClipRegion.w); }
    }
}
