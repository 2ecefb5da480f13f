/*
 * A single reward entry in the click-reward panel. It is set up either as a resource item, which
 * has an icon, an effect and a count, or as a building item, which has a sized sprite and a count.
 * When clicked by the player or by the panel's auto-clicker, it sends a fly-back animation to the
 * HUD or the tween panel. It then unregisters itself from ClickRewardController.Instance and
 * deactivates. PlayAnim runs a delayed pop-in from the grid centre outward.
 */
using UnityEngine;
using System.Collections;
using Basic;

namespace Base
{

public class ClickRewardItem : LMonoBehaviour
{
    private KnapsackItem item;

    /// <summary>
    /// Set only by InitBuild; it decides which fly-back path OnItemClick uses.
    /// </summary>
    private bool isBuild;

    private UISprite resIcon;
    private UISprite buildIcon;

    private UILabel numLabel;

    private Transform yMove;

    public ClickRewardItem(LSharpBehavior behavior) : base(behavior)
    {
        resIcon = mBehavior.GetSprite("ResIcon");
        buildIcon = mBehavior.GetSprite("BuildIcon");

        numLabel = mBehavior.GetLabel("NumLabel");

        yMove = mBehavior.GetCtrl("YMove").transform;

        EventDelegate.Add(mBehavior.GetComponent<UIButton>().onClick, OnItemClick);
    }

    public void Init(KnapsackItem item)
    {
        this.item = item;

        buildIcon.gameObject.SetActive(false);

        resIcon.spriteName = GlobalFormat.KnapsackItemFormat(item.GetItemType());
        resIcon.MakePixelPerfect();

        numLabel.text = string.Format("X{0}", item.GetNum());

        KnapsackItemEffect effect = KnapsackItemEffect.Create(resIcon);

        effect.ShowEffect(item.GetItemType());
    }

    public void InitBuild(KnapsackItem item)
    {
        this.item = item;

        isBuild = true;

        resIcon.gameObject.SetActive(false);

      
        // The building sprite is looked up by the item type's enum name and then fitted into an
        // 80×80 box.
        buildIcon.spriteName = item.GetItemType().ToString();
        UIHelper.AdaptiveSprite(buildIcon, 80, 80);

        numLabel.text = string.Format("X{0}", item.GetNum());
    }

    public void OnItemClick()
    {
        if (isBuild)
        {
            if (HudItemController.Instance != null)
            {
                HudItemController.Instance.CreateCollectBack(item.GetItemType(), transform.position, null);
            }
        }
        else
        {
            // A single-item RewardInfo is built so the tween panel can animate just this item.
            RewardInfo rewardInfo = new RewardInfo();
            rewardInfo.AddItem(item);

            TweenPanelController.Instance.Init(rewardInfo, transform);
        }

        // The item is unregistered before it is hidden, so the controller's count drops and may
        // finish the panel.
        Remove();

        gameObject.SetActive(false);
    }

    private void Remove()
    {
        ClickRewardController.Instance.RemoveItem(this);
    }

    public void PlayAnim(float delay)
    {
        StartCoroutine(_PlayAnim(delay));
    }

    private IEnumerator _PlayAnim(float delay)
    {
        // A zero scale keeps the item invisible during the delay.
        yMove.localScale = Vector3.zero;

        yield return new WaitForSeconds(delay);

        TweenScale ts = yMove.GetComponent<TweenScale>();


        yMove.localScale = ts.from;

        ts.PlayForward();

        TweenPosition yTp = yMove.GetComponent<TweenPosition>();

        yMove.localPosition = yTp.from;

        yTp.PlayForward();

        TweenPosition tp = GetComponent<TweenPosition>();

        // The outward tween target is twice the item's grid position. An item at (50, 0) moves
        // from the centre to (100, 0).
        tp.to = transform.localPosition * 2;
        tp.from = Vector3.zero;

        transform.localPosition = tp.from;

        tp.PlayForward();
    }
}

}
