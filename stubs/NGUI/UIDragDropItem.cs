// Stands in for NGUI's UIDragDropItem and UIDragDropRoot: an item that follows a drag of the pointer (UICamera's
// OnDragStart, OnDrag, OnDragEnd), held under the drag root meanwhile with its collider off, so that the
// pointer finds what lies under it, and dropped on the object under the pointer.
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
    public bool interactable = true;
    protected Transform mTrans;
    protected bool mPressed;
    bool mDragging;
    Transform mParent;

    void Awake() { mTrans = transform; }

    protected virtual void OnPress(bool isPressed) { mPressed = isPressed; }
    void OnDragStart() { if (mPressed) StartDragging(); }
    void OnDrag(Vector2 delta) { if (mDragging) OnDragDropMove(delta); }
    void OnDragEnd() { StopDragging(UICamera.hoveredObject); }

    public virtual void StartDragging()
    {
        if (!interactable || mDragging) return;
        mDragging = true;
        SetCollider(false);
        mParent = mTrans.parent;
        if (UIDragDropRoot.root != null) mTrans.parent = UIDragDropRoot.root;
    }

    protected virtual void OnDragDropMove(Vector2 delta) { mTrans.localPosition += (Vector3)delta; }

    // Ends a drag as a drop on surface.
    public void StopDragging(GameObject surface)
    {
        if (!mDragging) return;
        mDragging = false;
        OnDragDropRelease(surface);
    }

    protected virtual void OnDragDropRelease(GameObject surface)
    {
        mDragging = false;
        SetCollider(true);
        if (mParent != null) mTrans.parent = mParent;
        OnDragDropEnd();
    }

    void SetCollider(bool on)
    {
        Collider c = GetComponent<Collider>();
        if (c != null) c.enabled = on;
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
