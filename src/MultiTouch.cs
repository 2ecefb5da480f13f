/*
 * Turns touch gestures into camera zoom and drag inertia, and tracks which item currently holds
 * the selection. A global FingerGestures filter drops touches whose NGUI camera ray hits a
 * collider. A pinch either moves a view-size transform along z and tilts the camera (3D) or
 * changes the orthographic size (2D), clamped to ViewSizeMin..ViewSizeMax. After a drag, Inertance
 * sets a target from the last frame's mouse movement, and Update eases the plane transform toward
 * it. The selected object is held in Reg and released through PreRelease or by items.
 */
using UnityEngine;

public class MultiTouch : MonoBehaviour {
    public Camera targetCamera;
    public CameraMove cameraMove;


    /// <summary>
    /// Receives 1/mCameraSize as a uniform scale so UI can resize with the zoom.
    /// </summary>
    public EventNotificationCenter.Callback<Vector3> onFixUISize;
    /// <summary>
    /// Starts as an empty delegate so it can be invoked without a null check.
    /// </summary>
    public EventNotificationCenter.Callback onLODEvent = delegate { };
    public SystemDelegate.FloatDelegate OnCameraViewSizeEvent;

    /// <summary>
    /// Last seen camera size: field of view in 3D, orthographic size in 2D.
    /// </summary>
    private float mCameraSize;
    public bool enableDragWhenGuide;

    public bool isDraggingBuild = false;

    public Camera NGUICamera { get { return UICamera.currentCamera; } } 

    private static MultiTouch mInstance;
    public static MultiTouch Instance { get { return mInstance; } }

    private Vector2 oldPosition1; // touch 0
    private Vector2 oldPosition2; // touch 1

    private Vector2 tempPosition1; // touch 0
    private Vector2 tempPosition2; // touch 1

    public delegate void RegEvent(bool isSelected);

    private RegEvent mRegEvent;

    /// <summary>
    /// Replacing a handler first calls the old one with false so it can clear its selected state;
    /// setting the same handler again does nothing.
    /// </summary>
    public RegEvent RegEventHandler
    {
        get { return mRegEvent; }
        set
        {
            if (mRegEvent != null && value != mRegEvent)
            {
                mRegEvent(false);                
            }
            mRegEvent = value;
        }
    }

    private GameObject mReg; 
    public GameObject Reg
    {
        get { return mReg; }
        set
        {            
            if (mReg != value)
            {
                mReg = value;                
            }
        }
    }

    public void FreeReg()
    {
        Reg = null;
    }

    public bool IsMe(GameObject obj)
    {
        return Reg == obj;
    }

    public void PreRelease(GameObject myObj)
    {
        if (Reg != null && !IsMe(myObj))
        {
            // Releases the registered item unless it is the caller; the registered object must
            // carry a MultiTouchItem.
            Reg.GetComponent<MultiTouchItem>().OnRelease(null);
        }
    }

    // Use this for initialization
    private void Awake()
    {
        // A second instance logs an error but still replaces the first.
        if (mInstance)
        {            
            Debug.LogError("MultiTouch Constructor twice!!!");
        }

        mInstance = this;
    }

    // Use this for initialization
    void Start ()
    {
        // Every touch goes through ShouldProcessTouch until OnDestroy removes it.
        FingerGestures.GlobalTouchFilter += ShouldProcessTouch;

        if (targetCamera == null)
        {
            // Falls back to a camera on this object, then to the main camera.
            targetCamera = GetComponent<Camera>() ?? Camera.main;
        }

        targetCamera.depthTextureMode = DepthTextureMode.Depth;
        mCameraSize = Is3D ? targetCamera.fieldOfView : targetCamera.orthographicSize;

        FixUISize();
    }

    public void OnApplicationPause(bool status)
    {
        if(!status){
            // On resume (status false) a heartbeat is sent at once.
            NetHeartBeatManager.Instance.SendHeartBeatNow();
        }
        BJDebug.LogCR("OnApplicationPause" + status);
    }

    private bool ShouldProcessTouch(int fingerIndex, Vector2 position)
    {
        if (NGUICamera == null)
        {
            return true;
        }

        // Any collider hit by the UI camera's ray blocks the touch, so gestures over UI do not
        // reach the scene.
        var ray = NGUICamera.ScreenPointToRay(position);
        var isDectectUI = Physics.Raycast(ray, Mathf.Infinity);
        return !isDectectUI;
    }

    void Update () {
        // In 2D, any outside change to the orthographic size is clamped to the view range on the
        // next frame.
        if (!Is3D && mCameraSize != targetCamera.orthographicSize)
        {
            targetCamera.orthographicSize = Mathf.Clamp(targetCamera.orthographicSize, ViewSizeMin, ViewSizeMax);
            mCameraSize = targetCamera.orthographicSize;
        }

        InertanceEvent();
    }

    private bool isEnlarge(Vector2 oP1, Vector2 oP2, Vector2 nP1, Vector2 nP2)
    {
        //函数传入上一次触摸两点的位置与本次触摸两点的位置计算出用户的手势  
        float leng1 = Vector2.Distance(oP1, oP2);
        // Equal distances count as shrinking.
        float leng2 = Vector2.Distance(nP1, nP2);
        if (leng1 < leng2)
        {
            //放大手势  
            return true;
        }
        else
        {
            //缩小手势  
            return false;
        }
    }

    public void OnPinch1(PinchGesture gesture)
    {
        if (cameraMove == null)
        {
            return;
        }

        // Camera movement stops on any pinch, even when this component is disabled.
        cameraMove.StopCameraMove();

        if (this.enabled && NGUITools.GetActive(gameObject))
        {
            if (Is3D)
            {
                var pos = cameraMove.viewSizeTrans.localPosition;
                // Clamped first, so the range test below always passes; while a guide runs, the
                // position is not written back.
                pos.z = Mathf.Clamp(pos.z, ViewSizeMin, ViewSizeMax);

                if (pos.z >= ViewSizeMin && pos.z <= ViewSizeMax )
                {
                    if (GuideController.Instance.IsGuiding())
                        return;

                    // Example: z 1.0, a 2 cm delta and ScrollSpeed 0.5 give 2.0, which still fits
                    // the default max of 2.
                    pos.z = Mathf.Clamp(pos.z + gesture.Delta.Centimeters() * ScrollSpeed, ViewSizeMin, ViewSizeMax);

                    cameraMove.viewSizeTrans.localPosition = pos;
                    cameraMove.ExecuteDragEventHandler();
                    cameraMove.IsPinch = true;
                    ExcuteCameraViewSizeEvent();

                    var rot = transform.rotation.eulerAngles;
                    // Tilt is interpolated linearly over the view range: with the defaults 42..50
                    // and CurViewSize 1.35, (1.35-0.7)/1.3 = 0.5, so x = 46 degrees.
                    rot.x = CameraRotateX.x + (CameraRotateX.y - CameraRotateX.x) *  (cameraMove.CurViewSize - ViewSizeMin) /  (ViewSizeMax - ViewSizeMin);
                    transform.rotation = Quaternion.Euler(rot);

                    Instance.onLODEvent();
                }
            }
            else
            {
                if (targetCamera.orthographicSize >= ViewSizeMin && targetCamera.orthographicSize <= ViewSizeMax )
                {
                    // A positive delta reduces the orthographic size; the plane is clamped again
                    // afterwards.
                    var val = targetCamera.orthographicSize - gesture.Delta * ScrollSpeed;
                    targetCamera.orthographicSize = Mathf.Clamp(val, ViewSizeMin, ViewSizeMax);

                    cameraMove.viewSizeTrans.localPosition = Clamp(cameraMove.viewSizeTrans.localPosition);
                    cameraMove.IsPinch = true;
                }
            }

            // Uses mCameraSize, which in 2D only takes the new orthographic size in the next
            // Update.
            FixUISize();
        }
    }

    public void ExcuteCameraViewSizeEvent()
    {
        cameraMove.RefreshDragSensitive();
        // Sends zoom as a 0..1 fraction of the view range: CurViewSize 0.7 gives 0, and 2 gives 1.
        if (OnCameraViewSizeEvent != null) OnCameraViewSizeEvent((cameraMove.CurViewSize - ViewSizeMin) / (ViewSizeMax - ViewSizeMin));
    }

    public void FixUISize()
    {
        if (onFixUISize != null)
        {
            onFixUISize(Vector3.one * (1f / mCameraSize));
        }
    }

    private float moveUnit = 0.05f;
    public float ScrollSpeed = 0.5f;  
  
    /// <summary>
    /// Clamp bounds for the plane's local x (Width) and z (Height).
    /// </summary>
    public Vector2 Width = new Vector2(-1700, 1700);
    public Vector2 Height = new Vector2(-1600, 1300);
    /// <summary>
    /// Tilt in degrees at ViewSizeMin (x) and ViewSizeMax (y).
    /// </summary>
    public Vector2 CameraRotateX = new Vector2(42, 50); //X的角度  
  
    public float ViewSizeMin = 0.7f; //最小视野  
    public float ViewSizeMax = 2; //最大视野  
  
    public Vector2 ScreenSize = new Vector2(1280, 720); //屏幕尺寸  
  
    public bool  Is3D;
    public bool CanTap = true;

    public bool beRegisted(GameObject obj)
    {
        if (mReg != null && mReg == obj)
        {
            return true;
        }

        return false;
    }

    public bool IsInertance = false;
    public float IntertanceStep = 0.7f;
    public float IntertanceSpeed = .1f;
    private Vector3 IntertanceDestPoint;

    private Vector3 point1;
    private Vector3 lastPoint1;
    private Vector3 targetMovePos;
    private Vector3 tempVector;

    public void Inertance() 
    {
        // Runs with exactly one touch or on the frame the left mouse button is released. The delta
        // is the mouse movement since LateUpdate, divided by camera size, with each axis capped to
        // ±12.
        if(Input.touchCount == 1 || Input.GetMouseButtonUp(0))
        {
            point1 = Input.mousePosition;
            Vector3 delta = (this.point1 - this.lastPoint1) / mCameraSize;

            BJDebug.LogCG(delta.ToString());
            targetMovePos = cameraMove.planeTrans.localPosition;
            delta.x = Mathf.Clamp(delta.x , -12, 12);
            // Screen y becomes z, because the plane moves in x and z.
            delta.z = Mathf.Clamp(delta.y , -12, 12);
            delta.y = 0;
            // Example: a delta of (10, 0, -20) is capped to (10, 0, -12) and times 0.7 gives an
            // offset of (7, 0, -8.4).
            IntertanceDestPoint = this.targetMovePos + delta * this.IntertanceStep;
            
            IsInertance = true;
        }
    }

    private void InertanceEvent()
    {
        if(IsInertance)
        {
            tempVector = this.targetMovePos;
            // Each frame covers 10% (IntertanceSpeed) of the remaining distance; that step is
            // subtracted from the plane, so the plane moves opposite to the drag.
            targetMovePos = Vector3.Lerp(this.targetMovePos, this.IntertanceDestPoint, IntertanceSpeed);
            Vector3 delta = this.targetMovePos - this.tempVector;
            cameraMove.planeTrans.localPosition = Clamp(cameraMove.planeTrans.localPosition - delta);

            // Stops within 0.5 units, since Lerp by a fixed fraction never fully arrives.
            if(Vector3.Distance(targetMovePos, this.IntertanceDestPoint) < 0.5f)
            {
                IsInertance = false;
            }

            if (cameraMove.DragEventHandler != null)
            {
                cameraMove.DragEventHandler();
            }
        }
    }

    public Vector3 Clamp(Vector3 pos)
    {
		// Only x and z are clamped; y passes through.
		pos.x = Mathf.Clamp(pos.x, Width.x, Width.y);
		pos.z = Mathf.Clamp(pos.z, Height.x, Height.y);
        return pos;
    }

  

    void LateUpdate ()
    {
        // Saved after every Update so Inertance sees the previous frame's position.
        lastPoint1 = Input.mousePosition;
    }

    private void OnDestroy()
    {
        FingerGestures.GlobalTouchFilter -= ShouldProcessTouch;
    }

}
