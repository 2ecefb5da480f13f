/*
 * Maps a grid-style Position, Size and Euler onto the local transform, and runs in the editor as
 * well. X and z are scaled by 0.75 and y by 0.1, then offset by half the footprint. With Alignment
 * on, x and z are rounded first. For Euler 90 or 270, Size swaps x and z. Setting Size also
 * resizes a BoxCollider and a NavMeshObstacle if present. FixIsoPosition converts the transform
 * back into Position.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SimObject : MonoBehaviour
{
    public const float mRatio = 0.75f;
    public const float mHRatio = 0.1f;
    private Transform _transform;
    private bool mIsInit = false;
    [SerializeField]
    private int _euler = 0;
    private Vector3 _lastPosition = Vector3.zero;
    private Vector3 _lastTransform = Vector3.zero;
    private Vector3 _lastSize = Vector3.zero;
    [SerializeField]
    private Vector3 _position = Vector3.zero;
    [SerializeField]
    private Vector3 _size = Vector3.zero;
    private Vector3 _rotateSize = Vector3.zero;

    [SerializeField]
    private bool _alignment = true;

    private void Init()
    {
		_transform = gameObject.transform;
		_lastPosition = Position;
		_lastTransform = _transform.position;
		mIsInit = true;
    }

    void Awake()
    {
        Init();
    }

    void OnEnable()
    {
        if (!mIsInit)
        {
            Init();
        }
    }

    public int Euler
    {
        set
        {
            _euler = value;
            if (Alignment) { FixAlignment(); }
            else { FixTransform(); }
            // Reapplying the stored size refreshes the collider and obstacle for the new
            // orientation.
            Size = _size;
        }
        get {
            return _euler;
        }
    }

    public Vector3 Position
    {
        set
        {
            _position = value;
            if (Alignment) { FixAlignment(); }
            else { FixTransform(); }
        }
        get {
            return _position;
        }
    }

    public Vector3 Size
    {
        set
        {
            _size = value;
            // Footprint with x and z swapped, returned by Size when the object is turned 90 or 270
            // degrees.
            _rotateSize = new Vector3(_size.z, _size.y, _size.x);
            if (Alignment) { FixAlignment(); }
            else { FixTransform(); }

            Vector3 size = Size;

            BoxCollider bc = gameObject.GetComponent<BoxCollider>();
            if (null != bc)
            {
                bc.size = new Vector3(size.x * mRatio, size.y, size.z * mRatio);
                // Places the collider's center half a height down plus 0.05, so its base sits near
                // the object's origin.
                bc.center = new Vector3(0, -_size.y / 2 + 0.05f, 0);
            }

            NavMeshObstacle nm = gameObject.GetComponent<NavMeshObstacle>();
            if (null != nm)
            {
                nm.size = size * mRatio;
            }

            _lastSize = _size;
        }

        get {
            if (Euler == 90 || Euler == 270) { return _rotateSize; }
            else { return _size; }
        }
    }

    public bool Alignment
    {
        set
        {
            _alignment = value;
            if (Alignment) { FixAlignment(); }
            else { FixTransform(); }
        }

        get {
            return _alignment;
        }
    }

    public void FixAlignment()
    {
        // Rounds only x and z; y keeps its value.
        _position.Set(Mathf.Round(_position.x), _position.y, Mathf.Round(_position.z));
        FixTransform();
    }

    /// <summary>
    /// Example: Position (2,5,3) and Size (2,1,4) at Euler 0 give (1.5,0.5,2.25), and the
    /// half-footprint shift (0.75,0,1.5) gives a localPosition of (2.25,0.5,3.75).
    /// </summary>
    public void FixTransform()
    {
		if (mIsInit == false)
		{
            Init();
		}
        temp = _lastPosition;
        temp.x = _position.x * mRatio;
        temp.y = _position.y * mHRatio;
        temp.z = _position.z * mRatio;
        temp = Shift(temp);

        _transform.localPosition = temp;

        _lastPosition = _position;
        _lastTransform = _transform.position;
    }

    private Vector3 temp = Vector3.zero;

    public Vector3 Shift(Vector3 pos)
    {
        float x = Size.x / 2f * mRatio;
        float z = Size.z / 2f * mRatio;

        var pivot = new Vector3(x, 0, z);

        return pos + pivot;
    }

	/// <summary>
	/// Reverses FixTransform by removing the shift and dividing by the ratios, then reassigns
	/// Position, which may round it when Alignment is on.
	/// </summary>
	public void FixIsoPosition()
	{
        if (_transform)
        {
            Vector3 local = _transform.localPosition - Shift(Vector3.zero);
            Position = new Vector3(local.x / mRatio, local.y / mHRatio, local.z / mRatio);
        }
	}
}
