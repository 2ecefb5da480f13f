/*
 * Drops a warehouse item's first child into place in three steps: a fall, a small overshoot and a
 * return. The row comes from the item's numeric name divided by three. Rows 4 and beyond appear in
 * place without animation. Lower rows start closer, and their fall is shorter.
 */
using UnityEngine;
using Holoville.HOTween;

public class WarehouseItemAnim : OpenItem
{
	private Transform animTrans;
	
	public float step1Duration = 0.17f;
	public float step1RowDuration = -0.05f;
	public Vector3 step1Distance = new Vector3(0, -340, 0);
    public Vector3 step1RowDistance = new Vector3(0, 153, 0);

	public float step2Duration = 0.1f;
    public Vector3 step2Distance = new Vector3(0, -20, 0);
	
	public float step3Duration = 0.17f;
	
	// Use this for initialization
	void Start () 
	{
		animTrans = transform.GetChild(0);
        animTrans.localPosition = new Vector3(0, 720, 0);
		animTrans.localScale = Vector3.zero;
	}

	public override void PlayAnim()
	{
        // If Start has not run, animTrans is null and the component removes itself without
        // animating.
        if (animTrans == null)
        {
            Destroy(this);
            return;
        }
		animTrans.localScale = Vector3.one;

        int index = 0;
        // A name that is not a number parses as 0, so the item is treated as row 0.
        int.TryParse(gameObject.name, out index);
        index /= 3;
        if (index >= 4)
        {
            animTrans.localPosition = Vector3.zero;
            return;
        }

        // For row 1 the start is (0, 153, 0) - (0, -340, 0) = (0, 493, 0), and the fall lasts 0.17
        // - 0.05 = 0.12 s.
        animTrans.localPosition = step1RowDistance * index - step1Distance;

        Sequence s = new Sequence();
        s.Append(HOTween.To(
            animTrans,
            step1Duration + step1RowDuration * index,
            new TweenParms().Prop("localPosition", Vector3.zero).Ease(EaseType.EaseOutQuad)));

        s.Append(HOTween.To(
            animTrans,
            step2Duration,
            new TweenParms().Prop("localPosition", step2Distance).Ease(EaseType.EaseOutQuad)));

        s.Append(HOTween.To(
           animTrans,
           step3Duration,
           new TweenParms().Prop("localPosition", Vector3.zero).Ease(EaseType.EaseOutQuad)));
        s.PlayForward();
	}
}
