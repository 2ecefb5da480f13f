/*
 * Flies a model along a path without end. Start loads the model if none is assigned and finds the
 * path child. It then plays the model's animation and starts a looping, speed-based tween on
 * tihuTrans. Each tween update turns the model along its motion and scales it by its local depth.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Path;

public class UIBirdController : MonoBehaviour
{
	private const string modelName = "tihu";
	public Transform top;
	public Transform tihuTrans;
	public GameObject tihu;
	public float speed = 1;
	public HOPath path;
    public string animName = "produce";
    public float scaleInZ100 = 50f;
    public float scaleInZ0 = 30f;

	void Start()
	{
		if (tihu == null)
		{
			GameObject mod = AssetBundleLoad.Instance.CreateGameObject(modelName);
			UIHelper.ResetTransform(mod, tihuTrans.gameObject, true);
			tihu = mod;
		}

		if (path == null)
		{
			path = UIHelper.FindChildDeep(this.gameObject, "Path").GetComponent<HOPath>();
		}

		if (tihu != null && path != null)
		{
            tihu.GetComponent<Animation>().Play(animName);
            tihuTrans.localPosition = path.transform.localPosition;

            // SpeedBased makes speed a rate in units per second instead of a duration, and
            // Loops(-1) repeats forever.
            HOTween.To(tihuTrans,
            speed,
            new TweenParms().Prop("position", path.MakePlugVector3Path(), path.IsRelative)
                .Loops(-1).OnUpdate(UpdateModelLookAt).Ease(EaseType.Linear).SpeedBased(true));

		}

	}
	
	Vector3 lastPosition;

	void UpdateModelLookAt()
	{
        // position*2 - lastPosition is one step ahead along the last movement, so the model faces
        // where it is going; lastPosition starts at zero.
        tihuTrans.LookAt(tihuTrans.transform.position * 2 - lastPosition, top.localPosition);
        lastPosition = tihuTrans.transform.position;

        // Linear in local z: z 0 gives scaleInZ0 (30), z -100 gives scaleInZ100 (50), and z -50
        // gives 40.
        float tmpScale = (-tihuTrans.localPosition.z / 100f) * (scaleInZ100 - scaleInZ0) + scaleInZ0;
        tihuTrans.localScale = Vector3.one * tmpScale;
	}
}
