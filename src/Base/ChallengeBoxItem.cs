/*
 * Controls one box slot in a challenge. Create instantiates the prefab under a parent and calls
 * Refresh, which shows the required resource as inventory count over required count, a help marker
 * and a placed sprite. Refresh then subscribes to the box data's load and help events, which
 * update the same widgets later. A load that needs no help also plays the reward tween at the top
 * anchor. Taps forward the box id, anchor and reward to the onClick callback, and a long press
 * shows the resource detail until release.
 */
using Base;
using UnityEngine;


namespace Base
{
    /// <summary>
    /// 挑战宝箱物品
    /// </summary>
    public class ChallengeBoxItem : LMonoBehaviour
    {
        private const string GUI_PATH = "ChallengeBoxItem";

        public EventNotificationCenter.Callback<int, Transform, RewardInfo> onClick;
        public EventNotificationCenter.Callback<int> onHelpClick;

        private AirShipBuildingData.BoxData boxData;
        private UISprite resSpr;
        private UILabel resLabel;
        private UISprite resPutSpr;
        private UISprite helpSpr;

        private Transform topAnchor;

        public ChallengeBoxItem(LSharpBehavior behavior)
            : base(behavior)
        {
            resSpr = behavior.GetSprite("Res");
            resLabel = behavior.GetLabel("ResNum");

            resPutSpr = behavior.GetSprite("Res_Put");

            helpSpr = behavior.GetSprite("HelpSpr");

            topAnchor = behavior.GetCtrl("TopAnchor").transform;

            EventDelegate.Add(behavior.GetComponent<UIButton>().onClick, OnClick);

            LongPressListener.Get(gameObject).onLongPress = OnLongPress;
        }

        public static ChallengeBoxItem Create(GameObject parent, AirShipBuildingData.BoxData data)
        {
            GameObject go = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
            UIHelper.ResetTransform(go, parent);

            ChallengeBoxItem ctr = LSharpHelper.GetLSharp<ChallengeBoxItem>(go);
            ctr.Refresh(data);
            return ctr;
        }

        //数据刷新
        public void Refresh(AirShipBuildingData.BoxData data)
        {
            boxData = data;

            helpSpr.enabled = boxData.NeedHelp;
            helpSpr.MakePixelPerfect();
            // MakePixelPerfect resets the sprite to its native size, so the 0.8 scale has to be
            // applied after it.
            helpSpr.transform.localScale = Vector3.one * 0.8f;

            // Both sprites share the resource icon, and IsLoad decides which of them carries the
            // visible state.
            resSpr.spriteName = resPutSpr.spriteName = GlobalFormat.KnapsackItemFormat(data.Item.GetItemType());
            if (data.IsLoad)
            {
                resLabel.text = string.Empty;
            }
            else
            { //红颜色值多少
                int packageNum = KnapsackManager.Instance.GetItemNum(data.Item.GetItemType());
                int num = data.Item.GetNum();
                resLabel.text = string.Format("{0}/{1}", packageNum, num);

                // The label turns red-outlined when more is required than held, e.g. 3/5; 5/5 or
                // 7/5 uses the enough style.
                if (num > packageNum)
                {
                    UIHelper.FullStatus(resLabel, ColorType.RedOutline);
                }
                else
                {
                    UIHelper.EnoughStatus(resLabel);
                }
            }

            resPutSpr.enabled = boxData.IsLoad;

            // OnDestroy removes these two handlers from the last boxData given to Refresh.
            boxData.onLoad += OnLoad;
            boxData.onHelp += OnHelp;
        }

        private void OnLoad()
        {
            resPutSpr.enabled = true;

            helpSpr.enabled = boxData.NeedHelp;
            resLabel.text = string.Empty;

            // While help is still needed, the help marker stays on and the reward tween does not
            // play.
            if (!boxData.NeedHelp)
            {
                TweenPanelController.Instance.Init(boxData.Reward, topAnchor);
            }
        }

        private void OnHelp(bool state)
        {
            helpSpr.enabled = state;
        }

        private void OnClick()
        {
            if (onClick != null)
            {
                onClick(boxData.ID, topAnchor, boxData.Reward);
            }
        }

        private void OnHelpClick()
        {
            if (onHelpClick != null)
            {
                onHelpClick(boxData.ID);
            }
        }

        private void OnLongPress(bool isPressed)
        {
            if (isPressed)
            {
                // Press and release pair up: the detail opens on press and Hide closes it on
                // release.
                ItemDetailController.ShowResDetail(resPutSpr.gameObject, boxData.Item.GetItemType(), ItemDetailController.ItemDetailType.Warehouse);
            }
            else
            {
                ItemDetailController.Hide();
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            if (boxData != null)
            {
                boxData.onLoad -= OnLoad;
                boxData.onHelp -= OnHelp;
            }
        }
    }
}
