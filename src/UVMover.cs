/*
 * Scrolls its renderer's main texture offset along x by uvOffsetSpeed per second from startPosY,
 * and destroys its per-renderer material copy with the object.
 */
using UnityEngine;

public class UVMover : MonoBehaviour {

    public float uvOffsetSpeed = 0;
    public float startPosY = 0;
    protected float curY = 0;
    protected Material mat_ = null;

	// Use this for initialization
	void Start ()
    {
        curY = startPosY;
        mat_ = GetComponent<Renderer>().material;
        GetComponent<Renderer>().material = mat_;
        mat_.mainTextureOffset = new Vector2(curY, 0);
	}
	
	public virtual void Update ()
    {
        curY += Time.deltaTime*uvOffsetSpeed;
        curY = adjust(curY);
        mat_.mainTextureOffset = new Vector2(curY, 0);
	}

    void OnDestroy()
    {
        Destroy(mat_);
    }

    /// <summary>
    /// Any negative offset jumps to 1, so negative speeds wrap back; positive offsets keep growing.
    /// </summary>
    private float adjust(float p)
    {
        if (p < 0)
        {
            return 1;
        }
        return p;
    }
}
