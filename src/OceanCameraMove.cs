/*
 * Drives an ocean camera rig that normally follows target plus offset every frame. CloseUp stops
 * the following, tweens the child camera to the close-up local position, and slides the rig until
 * the model lies under the given UI point. CloseUpEnd stops that slide, tweens the camera back out
 * and the rig back to the target, and resumes following when that tween completes. Instance refers
 * to the live rig and is cleared on destroy.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

[ExecuteInEditMode]
public class OceanCameraMove : MonoBehaviour
{
    public static OceanCameraMove Instance { get; private set; }
    public float NormalViewSize = -350.0f;
    public float CloseUpViewSize = -150.0f;

    public Camera MoveCamera;
    private Vector3 normalViewPos;
    private Vector3 closeUpViewPos;

    public Transform target;
    public Vector3 offset;

    Coroutine moveToCoroutine;

    private bool _follow = true;

    void Awake()
    {
        Instance = this;
        // The view sizes are read only here as the camera's local z, so changing the fields later
        // has no effect.
        normalViewPos = new Vector3(0, 0, NormalViewSize);
        closeUpViewPos = new Vector3(0, 0, CloseUpViewSize);
    }

    void OnDestroy()
    {
        Instance = null;
    }

    // Update is called once per frame
    void Update()
    {
        if (_follow && target)
        {
            transform.position = target.position + offset;
        }
    }

    void SetFollow(bool follow)
    {
        _follow = follow;
    }

    public float value = 1f;

    public void CloseUp(Vector3 modelPosition, Vector3 uiPosition, float duration, int rotateValue)
    {
        _follow = false;
        // Existing tweens on the rig and camera are killed so the new close-up tween does not
        // compete with them.
        HOTween.Kill(transform);
        HOTween.Kill(MoveCamera.transform);

        HOTween.To(MoveCamera.transform, duration, new TweenParms().Prop("localPosition", closeUpViewPos).Ease(EaseType.EaseOutQuad));

        if (moveToCoroutine != null)
        {
            StopCoroutine(moveToCoroutine);
        }
        // Only one slide coroutine runs at a time; a new close-up replaces the old one.
        moveToCoroutine = StartCoroutine(_MoveTo(modelPosition, uiPosition, duration));




    }

    IEnumerator _MoveTo(Vector3 modelPosition, Vector3 uiPosition, float duration)
    {
        // The UI point is projected once. Each loop then re-casts through it, because the rig
        // moves under it.
        Vector3 uiScreenPos = UICamera.currentCamera.WorldToScreenPoint(uiPosition);
        Vector3 uiWorldPos = transform.position;
        while (true)
        {
            Ray ray = MoveCamera.ScreenPointToRay(uiScreenPos);
            RaycastHit hit;
            // When the ray hits nothing, the previous hit point is reused, or the rig's starting
            // position before any hit.
            if (Physics.Raycast(ray, out hit))
            {
                uiWorldPos = hit.point;
            }

            Vector3 distance = modelPosition - uiWorldPos;
            distance.y = 0;
            // A squared threshold of 2 stops the slide once the horizontal gap is under about 1.41
            // units.
            if (distance.sqrMagnitude < 2f)
            {
                break;
            }
            // Each frame moves a fraction of the remaining gap. For example, with deltaTime 0.02,
            // duration 0.5 and value 1, it covers 4% of the gap per frame, so the slide slows as
            // it closes in.
            transform.position += distance * Time.deltaTime / duration * value;
            yield return null;
        }


    }

    public void CloseUpEnd(float duration, int rotateValue)
    {
        HOTween.Kill(MoveCamera.transform);
        if (moveToCoroutine != null)
        {
            StopCoroutine(moveToCoroutine);
        }

        HOTween.To(MoveCamera.transform, duration, new TweenParms().Prop("localPosition", normalViewPos).Ease(EaseType.EaseOutQuad));
        // The rig tweens to the target's localPosition rather than target plus offset. Following,
        // and so the offset, resumes only when this tween completes.
        HOTween.To(transform, duration, new TweenParms().Prop("localPosition", target.localPosition).Ease(EaseType.EaseOutQuad).OnComplete(() => _follow = true));


    }
}
