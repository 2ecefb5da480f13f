/*
 * Pans a ground plane under a fixed camera by drag gestures, and runs scripted camera moves on top
 * of that. Drag motion is measured from where the drag started and divided by a sensitivity that
 * depends on the current view size, the local z of viewSizeTrans. MoveTo runs a coroutine that
 * drags the plane a little each frame until a model point lands on a given UI point; CloseUp,
 * KeepInScreen and MoveCameraToMiddle all go through it. CloseUp saves the plane position and view
 * size that CloseUpEnd restores. Start must run before any drag, because it caches the MultiTouch
 * instance that most methods use.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;
using System.Collections;


public class CameraMove : MonoBehaviour
{
    public Transform planeTrans;
    public Transform axleTrans;
    public Transform viewSizeTrans;

    MultiTouch multiTouch;
    /// <summary>
    /// x is the sensitivity at MultiTouch.ViewSizeMin and y the sensitivity at ViewSizeMax. Motion
    /// is divided by this value, so a larger number moves the plane less per pixel.
    /// </summary>
    public Vector2 DragSensitiveRange = new Vector2(90, 35);
    public float DragSensitive;
    /// <summary>
    /// Change in sensitivity per unit of view size, so that RefreshDragSensitive interpolates
    /// linearly between the two ends of DragSensitiveRange.
    /// </summary>
    private float mPreDragChange;
    public int DragBuildSpeed = 2;
    public float MaxSensitive = 90f;
    
    /// <summary>
    /// Called on every drag update and never cleared, unlike mDragOnceEventHandler, which is
    /// dropped after its first call.
    /// </summary>
    public EventDelegate.Callback DragEventHandler;
    EventDelegate.Callback mDragOnceEventHandler;

    /// <summary>
    /// Plane position and mouse position at drag start. Each update rebuilds the position from the
    /// total offset since the start, not from per-frame deltas, so rounding does not build up.
    /// </summary>
    Vector3 positionOrigin = Vector3.zero;
    Vector3 positionDragStart = Vector3.zero;

    /// <summary>
    /// Only its initializer sets this to true, and StopCameraMove clears it, so the intro tweens
    /// are killed at most once.
    /// </summary>
    private bool mCameraMoving = true;
    public SystemDelegate.VoidDelegate moveFinishDel;
    private Tweener tween1;
    private Tweener tween2;
    /// <summary>
    /// Makes sure a drag Ended is handled only after a Started or Updated phase reached this
    /// component.
    /// </summary>
    bool alllowDragEnd = false;
    /// <summary>
    /// Set by EnableDragMoveNextTime so that the next drag end skips inertia once.
    /// </summary>
    bool nextTimeCanEnable = false;
    bool mIsDragMove = true;
    public bool IsPinch = false;
    public bool AdjustParam = false;
    /// <summary>
    /// Vector3.zero means no close-up position is saved.
    /// </summary>
    Vector3 lastCloseUpPosition = Vector3.zero;
    Vector3 viewCenter = new Vector3(0.5f, 0.5f);
    #region properties
    public float CurViewSize
    {
        get
        {
            return viewSizeTrans.localPosition.z;
        }
    }
    #endregion
    
    void Start()
    {
        multiTouch = MultiTouch.Instance;

        DragSensitive = DragSensitiveRange.x;
        // Example with range (90, 35), ViewSizeMin 5 and ViewSizeMax 24: (90 - 35) / 19 ≈ 2.89 per
        // unit.
        mPreDragChange = (DragSensitiveRange.x - DragSensitiveRange.y) / Mathf.Abs(multiTouch.ViewSizeMin - multiTouch.ViewSizeMax);
        RefreshDragSensitive();

        _CloseUpRotation = axleTrans.GetComponent<TweenRotation>();
    }

    public void StopCameraMove()
    {
        if (mCameraMoving)
        {
            mCameraMoving = false;
            // tween2 is created in the same StartCameraMove call as tween1, so both are killed
            // under the tween1 check.
            if (tween1 != null && !tween1.isComplete)
            {
                tween1.Kill();
                tween2.Kill();
            }
        }
    }

    public IEnumerator StartCameraMove()
    {
        // Waits one frame end before it places the transforms and starts the 4-second intro
        // tweens.
        yield return new WaitForEndOfFrame();

        viewSizeTrans.localPosition = new Vector3(0, 0, 5f);
        // Zooms the view size from 5 to 24 and fires the view-size event on each tween step. On
        // completion StopCameraMove runs, which kills nothing once tween1 is complete.
        tween1 = HOTween.To(viewSizeTrans, 4, new TweenParms().Prop("localPosition", new Vector3(0, 0, 24))
            .OnUpdate(multiTouch.ExcuteCameraViewSizeEvent)
            .OnComplete(StopCameraMove));
        planeTrans.localPosition = new Vector3(-13.8f, 0, -0.3f);

        if (GlobalConfig.isVisitModel)
        {
            tween2 = HOTween.To(planeTrans, 4, new TweenParms().Prop("localPosition", new Vector3(32f, 0, -13f)));
        }
        else
        {
            tween2 = HOTween.To(planeTrans, 4, new TweenParms().Prop("localPosition", new Vector3(-6f, 0, -16)));
        }
    }

    //
    // Events
    //
    public void OnDrag(Gesture dragGesture)
    {
        if (!CanFingerHandle())
        {
            return;
        }
        // Assumes the gesture is always a DragGesture; any other type gives a null here.
        DragGesture gesture = dragGesture as DragGesture;
        ContinuousGesturePhase phase = gesture.Phase;
        switch (phase)
        {
            case ContinuousGesturePhase.Started:
                OnDragStart(gesture);
                alllowDragEnd = true;
                break;
            case ContinuousGesturePhase.Updated:
                OnDragging(gesture);
                alllowDragEnd = true;
                break;
            case ContinuousGesturePhase.Ended:
                if (alllowDragEnd)
                {
                    OnDragEnd(gesture);
                    alllowDragEnd = false;
                }
                break;
            case ContinuousGesturePhase.None:
                break;
            default:
                break;
        }

    }

    public void EnableDragMoveNextTime()
    {
        mIsDragMove = true;
        nextTimeCanEnable = true;
    }

    void OnDragStart(DragGesture gesture)
    {
        StopCameraMove();
        positionOrigin = planeTrans.localPosition;
        // Uses the raw mouse position, not the gesture position, as DragCamera does.
        positionDragStart = Input.mousePosition;
        // Inertia stays off while a finger drags; OnDragEnd decides whether to start it.
        multiTouch.IsInertance = false;
        multiTouch.onLODEvent();
    }

    void OnDragging(DragGesture gesture)
    {
        ExecuteDragEventHandler();
        DragCamera(gesture);
        multiTouch.onLODEvent();
    }

    void OnDragEnd(DragGesture gesture)
    {
        // The first flag that applies is consumed: a pending EnableDragMoveNextTime wins, then a
        // pinch. Only a plain drag end starts inertia.
        if (nextTimeCanEnable) nextTimeCanEnable = false;
        else if (IsPinch) IsPinch = false;
        else multiTouch.Inertance();
        multiTouch.onLODEvent();
    }

    public void AddDragEventHandler(EventDelegate.Callback dragEventHandler)
    {
        mDragOnceEventHandler += dragEventHandler;
    }

    public void RemoveDragEventHandler(EventDelegate.Callback dragEventHandler)
    {
        mDragOnceEventHandler -= dragEventHandler;
    }

    public void ExecuteDragEventHandler()
    {
        if (DragEventHandler != null) DragEventHandler();
        if (mDragOnceEventHandler != null)
        {
            mDragOnceEventHandler();
            // Clearing after the call makes this a one-shot list; MoveTo's StopMoveToCor
            // registration fires on the first drag update only.
            mDragOnceEventHandler = null;
        }
        
    }

    private void DragCamera(DragGesture gesture)
    {
        DragCamera(Input.mousePosition- positionDragStart ,positionOrigin);
    }

    private void DragCamera(Vector3 screenMove, Vector3 origin)
    {
        // Screen y becomes world z, and the move is subtracted so the plane follows the finger.
        // Example: screenMove (90, 45) at sensitivity 90 gives move (1, 0, 0.5), so endPos =
        // origin - (1, 0, 0.5).
        Vector3 move = screenMove / DragSensitive;
        move.z = move.y;
        move.y = 0;
        Vector3 endPos = origin - move;
        endPos = new Vector3(endPos.x, planeTrans.localPosition.y, endPos.z);
        //边界限制
        planeTrans.localPosition = multiTouch.Clamp(endPos);
    }

    public float RefreshDragSensitive()
    {
        // With AdjustParam on, the rate is recomputed on each call so that changes made in the
        // inspector take effect.
        if (AdjustParam) mPreDragChange = (DragSensitiveRange.x - DragSensitiveRange.y) / Mathf.Abs(multiTouch.ViewSizeMin - multiTouch.ViewSizeMax);
        if (multiTouch != null)
        {
            // Continuing the Start example at view size 14: 35 + 2.89 × |24 - 14| ≈ 63.9.
            DragSensitive = DragSensitiveRange.y + mPreDragChange * Mathf.Abs(multiTouch.ViewSizeMax - CurViewSize);
            // Within 2 units of ViewSizeMax the linear value is replaced by MaxSensitive.
            if (Mathf.Abs(CurViewSize - multiTouch.ViewSizeMax) <= 2) DragSensitive = MaxSensitive;
        }
        return DragSensitive;
    }

    private bool CanFingerHandle()
    {
        return mIsDragMove;
    }

    public void EnableDragMove()
    {
        mIsDragMove = true;
    }

    public void DisableDragMove()
    {
        mIsDragMove = false;
    }

    /// <summary>
    /// 拉近视角
    /// </summary>
    /// <param name="modelPosition">视角中心</param>
    /// <param name="uiPosition">视角移动到位置</param>
    #region 拉近视角
    private TweenRotation _CloseUpRotation;
    private float _lastViewSize;
    /// <summary>
    /// Zooms the view to focusViewSize, tilts the axle by rotateValue degrees when it is positive,
    /// and pans so that modelPosition lands on uiPosition, all over duration.
    /// </summary>
    public void CloseUp(Vector3 modelPosition, Vector3 uiPosition, float duration, int rotateValue, float focusViewSize)
    {
        // Vector3.zero marks that no position is saved. Only the first CloseUp before a CloseUpEnd
        // records the plane position and the view size that CloseUpEnd restores.
        if (lastCloseUpPosition == Vector3.zero)
        {
            //防止在没有UI又CloseUp的情况下改变透视效果
            lastCloseUpPosition = planeTrans.localPosition;
            _lastViewSize = viewSizeTrans.localPosition.z;
        }

        StopCameraMove();
        // Stops tweens still running on this transform and the plane, so they do not fight the new
        // ones.
        HOTween.Kill(transform);
        HOTween.Kill(planeTrans);
        if (rotateValue > 0)
        {
            _CloseUpRotation.duration = duration;
            // The tilt is a negative x rotation; CloseUpEnd plays the same tween in reverse.
            _CloseUpRotation.to = new Vector3(-rotateValue, 0, 0);
            _CloseUpRotation.PlayForward();
        }

        // The zoom runs alongside the pan, and MoveToIEnum reads the projection every frame, so
        // the pan adapts as the view size changes.
        MoveWrap(focusViewSize, duration);
        MoveTo(modelPosition, uiPosition, duration);

        //视角摇移
        HOTween.To(this.transform, duration, new TweenParms().Prop("localPosition", new Vector3(0, modelPosition.y, 0)));
    }

    private Tweener _MoveWrapTweener;
    private void MoveWrap(float value, float duration)
    {
        Vector3 wrap = new Vector3(0, 0, value);
        // Tweens only the z of viewSizeTrans, which CurViewSize reads back as the view size.
        _MoveWrapTweener = HOTween.To(viewSizeTrans, duration, new TweenParms().Prop("localPosition", wrap).Ease(EaseType.EaseOutCubic));
        _MoveWrapTweener.PlayForward();
    }

    public void KeepInScreen(Transform anchorWorldPos, Vector2 uiBound)
    {
        KeepInScreen(anchorWorldPos, uiBound, GlobalConfig.ScreenClip);
    }

    public void KeepInScreen(Transform anchorWorldPos, Vector2 uiBound, Vector4 ScreenClip)
    {
        // A Vector2 bound applies x to both left and right and y to both top and bottom.
        KeepInScreen(anchorWorldPos, new Vector4(uiBound.x, uiBound.x, uiBound.y, uiBound.y), ScreenClip);
    }

    public void KeepInScreen(Transform anchorWorldPos, Vector4 uiBound, Vector4 ScreenClip)
    {
        StopCameraMove();
        Vector3 distance = Vector3.zero;
        float screenWidth = Screen.width;
        float screenHeight = Screen.height;
       
        // The anchor's screen position in the game camera.
        Vector3 t = multiTouch.targetCamera.WorldToScreenPoint(anchorWorldPos.position);

        //限制区域
        float dir = screenWidth / 1280;
        // Bounds and clip margins are given for a 1280-pixel-wide screen. On a 1920-wide screen
        // both are scaled by 1.5.
        uiBound *= dir;
        Vector4 screenClip = ScreenClip * dir;

        //offset
        if (t.x - uiBound.x < screenClip.x)
        {
            // Left overflow gives a positive shift. Example: t.x 100, left bound 80, clip 40: 100
            // - 80 = 20 < 40, so distance.x += 20.
            distance.x += Mathf.Abs(t.x - uiBound.x - screenClip.x);
        }
        else if (screenWidth - (t.x + uiBound.y) < screenClip.y)
        {
            distance.x -= Mathf.Abs((t.x + uiBound.y) - (screenWidth - screenClip.y));
        }

        // The top edge is checked before the bottom, so only one vertical correction is applied.
        if (screenHeight - (t.y + uiBound.z) < screenClip.z)
        {
            distance.y -= Mathf.Abs(t.y + uiBound.z - (screenHeight - screenClip.z));
        }
        else if (t.y - uiBound.w < screenClip.w)
        {
            distance.y += Mathf.Abs(t.y - uiBound.w - screenClip.w);
        }

        if (distance != Vector3.zero)
        {
            float duration = 0.1f;

            //边界外的长宽转换为单方向距离
            int x = 0;
            int y = 0;
            // The unit sign per axis pushes the target DragBuildSpeed pixels further past the
            // edge.
            if (!distance.x.Equals(0f)) x = distance.x > 0 ? 1 : -1;
            if (!distance.y.Equals(0f)) y = distance.y > 0 ? 1 : -1;

            // Turns the corrected screen point into a world point of the UI camera, which is the
            // form MoveTo expects for uiPosition.
            Vector3 targetScreenPos = UICamera.currentCamera.ScreenToWorldPoint((t + distance + (new Vector3(x, y) * DragBuildSpeed)));
            // The 0.1 s duration is raised to 0.5 s inside MoveToIEnum.
            MultiTouch.Instance.cameraMove.MoveTo(anchorWorldPos.position, targetScreenPos, duration);
        }
        else
        {
            // When the anchor already fits, any running MoveTo is stopped.
            StopMoveToCor();
        }
    }

    public void MoveCameraToMiddle(Transform mainObj)
    {
        Vector3 screenCenterPos = new Vector3(Screen.width / 2, Screen.height / 2);
        // Layer 5 selects the UI camera, so the centre of the screen is given in UI world space.
        Vector3 worldCenterPos = UICamera.FindCameraForLayer(5).GetComponent<Camera>().ScreenToWorldPoint(screenCenterPos);

        MultiTouch.Instance.cameraMove.MoveTo(mainObj.position, worldCenterPos, 0.6f);
    }
    /// <summary>
    /// 移动视角，对准目标位置
    /// </summary>
    public void MoveTo(Vector3 modelPosition, Vector3 uiPosition, float duration)
    {
        StopMoveToCor();
        // The first drag update after this call cancels the move.
        AddDragEventHandler(StopMoveToCor);//滑屏则停止
        mMoveToCoroutine = StartCoroutine(MoveToIEnum(modelPosition, uiPosition, duration));
    }

    private Coroutine mMoveToCoroutine;
    private IEnumerator MoveToIEnum(Vector3 modelPosition, Vector3 uiPosition, float duration)
    {
        multiTouch.IsInertance = false;//视角移动时不出现惯性
        // Durations below 0.5 s are raised to 0.5 s.
        duration = Mathf.Max(duration, 0.5f);
        // Polls each frame until NGUI has a current camera to project uiPosition with.
        while (UICamera.currentCamera == null)
        {
            yield return 0;
        }
        Vector3 uiScreenPos = UICamera.currentCamera.WorldToScreenPoint(uiPosition);

        Vector3 lastDistance = Vector3.zero;
        while (true)
        {
            multiTouch.onLODEvent();
            // The model's viewport offset from the screen centre.
            Vector3 temp = multiTouch.targetCamera.WorldToViewportPoint(modelPosition) - viewCenter;
            float ratio = 1;
            // Off-screen points are pulled back onto the screen border along the same direction.
            // Example: temp.x 1.5 gives ratio 3, then 1.5 / 3 + 0.5 = 1.0, the right edge. A point
            // behind the camera (z < 0) gets its direction flipped.
            if (Mathf.Abs(temp.x) > 0.5 || Mathf.Abs(temp.y) > 0.5)
            {
                ratio = Mathf.Max(Mathf.Abs(temp.x), Mathf.Abs(temp.y)) * 2;
            }
            if (temp.z < 0) ratio = -ratio;
            Vector3 resultTemp = new Vector3(temp.x / ratio + 0.5f, temp.y / ratio + 0.5f);
            Vector3 modelScreenPos = multiTouch.targetCamera.ViewportToScreenPoint(resultTemp);

            Vector3 distance = uiScreenPos - modelScreenPos;

            distance = new Vector3(distance.x, distance.y, 0);

            // Stops within 1 pixel, or when the distance no longer changes, for example because
            // Clamp holds the plane at a boundary.
            if (distance.sqrMagnitude < 1 || distance.Equals(lastDistance))
            {
                break;
            }
            lastDistance = distance;
            // Each frame moves 2 × deltaTime / duration of the remaining screen distance, so the
            // motion slows as it nears the target.
            DragCamera(distance * (Time.deltaTime / duration) * 2, planeTrans.localPosition);
            yield return null;
        }
        multiTouch.IsInertance = true;//允许惯性
        // Runs only when the loop ends by itself, not when StopMoveToCor stops the coroutine.
        if (moveFinishDel != null) moveFinishDel();
    }

    private void StopMoveToCor()
    {
        if (mMoveToCoroutine != null)
        {
            StopCoroutine(mMoveToCoroutine);
        }
    }

    public void CloseUpEnd(float duration, int rotateValue, bool cameraBack = false)
    {
        StopMoveToCor();
        if (rotateValue > 0)
        {
            _CloseUpRotation.duration = duration;
            _CloseUpRotation.PlayReverse();
        }
        // Restores the view size saved by the first CloseUp.
        MoveWrap(_lastViewSize, duration);
        HOTween.To(this.transform, duration, new TweenParms().Prop("localPosition", new Vector3(0, 3.9f, 0)));

        // The plane goes back only if the caller asks for it and a position was saved.
        if (cameraBack && lastCloseUpPosition != Vector3.zero)
        {
            HOTween.To(planeTrans, duration, new TweenParms().Prop("localPosition", lastCloseUpPosition));
        }
        // Clearing this lets the next CloseUp save a fresh position.
        lastCloseUpPosition = Vector3.zero;
    }
    #endregion

    public Vector3 RayCenter()
    {
        // Ray through the centre of the screen.
        Ray r = multiTouch.targetCamera.ScreenPointToRay(new Vector2(Screen.width, Screen.height) * 0.5f);

        RaycastHit hit = PhysisUtil.RayCastGetFirstMeshCollider(r);
        // Floors the hit point to 0.75-unit grid cells. Example: x 3.0 gives cell 4.
        Vector2 mapPos = new Vector3(Mathf.Floor(hit.point.x / 0.75f), Mathf.Floor(hit.point.z / 0.75f));
        //如果这个位置有node，高度使用节点建筑表高度
        MapNodeItem data = MapNodeManager.Instance.GetNodeItemByPos(mapPos);
        // An existing node supplies its own build position instead of the hit height.
        if (data != null)
            return data.BuildPos;
        return new Vector3(mapPos.x, hit.point.y * 10.1f, mapPos.y);
    }

    public RaycastHit RayCenter(string targetName)
    {
        Ray r = multiTouch.targetCamera.ScreenPointToRay(new Vector2(Screen.width, Screen.height) * 0.5f);

        // Returns the RaycastHit unchanged, whatever the hit result is.
        RaycastHit hit = PhysisUtil.RayCastGetMeshColliderByName(r, targetName);
        return hit;
    }

}
