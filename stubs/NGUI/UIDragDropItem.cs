// Stands in for NGUI's UIDragDropItem and UIDragDropRoot: an item that follows a drag, held under the drag root meanwhile.
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
    protected Transform mTrans;
    protected bool mPressed;
    Transform mParent;

    void Awake() { mTrans = transform; }

    protected virtual void OnPress(bool isPressed) { mPressed = isPressed; }

    public virtual void StartDragging()
    {
        mParent = mTrans.parent;
        if (UIDragDropRoot.root != null) mTrans.parent = UIDragDropRoot.root;
    }

    protected virtual void OnDragDropMove(Vector2 delta) { mTrans.localPosition += (Vector3)delta; }

    protected virtual void OnDragDropRelease(GameObject surface)
    {
        if (mParent != null) mTrans.parent = mParent;
        OnDragDropEnd();
    }

    // Called once a drag is over; for subclasses to extend.
    protected virtual void OnDragDropEnd() { }
}

public class UIDragDropRoot : MonoBehaviour
{
    public static Transform root;

    void OnEnable() { root = transform; }
    void OnDisable() { if (root == transform) root = null; }
}
