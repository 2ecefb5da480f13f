// Stands in for NGUI's UIWidget and UIBasicSprite: a drawn rectangle that keeps colour, size, depth and pivot.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
    public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }
    public delegate void OnDimensionsChanged();

    public OnDimensionsChanged onChange;

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth;
    [SerializeField] protected AspectRatioSource mKeep = AspectRatioSource.Free;
    protected float mAspectRatio = 1f;

    public Color color { get { return mColor; } set { mColor = value; } }
    public float alpha { get { return mColor.a; } set { mColor.a = value; } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public Pivot pivot { get { return mPivot; } set { mPivot = value; } }

    public AspectRatioSource keepAspectRatio
    {
        get { return mKeep; }
        set { mKeep = value; if (value != AspectRatioSource.Free) mAspectRatio = mHeight > 0 ? (float)mWidth / mHeight : 1f; }
    }

    public float aspectRatio { get { return mKeep == AspectRatioSource.Free ? (mHeight > 0 ? (float)mWidth / mHeight : 1f) : mAspectRatio; } }

    public virtual int width
    {
        get { return mWidth; }
        set { SetSize(value, mKeep == AspectRatioSource.Free ? mHeight : Mathf.RoundToInt(value / mAspectRatio)); }
    }

    public virtual int height
    {
        get { return mHeight; }
        set { SetSize(mKeep == AspectRatioSource.Free ? mWidth : Mathf.RoundToInt(value * mAspectRatio), value); }
    }

    protected void SetSize(int w, int h)
    {
        if (w == mWidth && h == mHeight) return;
        mWidth = w;
        mHeight = h;
        if (onChange != null) onChange();
    }

    // The widget's rectangle in its own space, placed by its pivot.
    public Bounds CalculateBounds()
    {
        Vector2 po = NGUIMath.GetPivotOffset(mPivot);
        Vector3 min = new Vector3(-po.x * mWidth, -po.y * mHeight, 0f);
        Bounds b = new Bounds(min, Vector3.zero);
        b.Encapsulate(min + new Vector3(mWidth, mHeight, 0f));
        return b;
    }

    // Drawing is not modelled: there is nothing to redraw.
    public void MarkAsChanged() { }

    // Anchors are not modelled: a view places each widget where it stays.
    public void UpdateAnchors() { }

    // Snaps the position to whole pixels; the drawn kinds also take their content's size.
    public virtual void MakePixelPerfect()
    {
        Vector3 pos = transform.localPosition;
        transform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
    }
}

public class UIBasicSprite : UIWidget
{
    [SerializeField] protected float mFillAmount = 1f;

    public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }

    // Takes the native size of the picture when it is known.
    protected void SetNativeSize(int w, int h)
    {
        base.MakePixelPerfect();
        if (w <= 0 || h <= 0) return;
        if (mKeep != AspectRatioSource.Free) mAspectRatio = (float)w / h;
        SetSize(w, h);
    }
}
