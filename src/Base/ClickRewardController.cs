/*
 * Shows a reward panel whose grid holds one clickable item per reward, with normal rewards first
 * and building rewards after. Each item removes itself through the static Instance when clicked.
 * When the last item is removed, the panel ends and the finish callback runs. Items that are not
 * clicked are clicked automatically: after a start delay, the first remaining item is clicked
 * about once per second. Instance is set in the constructor and cleared on destroy, so only the
 * most recently created panel is reachable by the items.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Base
{

public class ClickRewardController : LMonoBehaviour
{
    private const string GUI_PATH = "ClickRewardPanel";
    private const float startWaitTime = 3f;
    private const float waitTime = 1f;

    /// <summary>
    /// Invoked once, when RemoveItem empties itemList.
    /// </summary>
    private SystemDelegate.VoidDelegate OnFinish;

    private RewardInfo rewardInfo;
    private RewardInfo buildRewardInfo;

    private UIGridEx rewardGrid;
    private GameObject boxPos;

    /// <summary>
    /// Filled by the grid's initialize callback in slot order; _AutoClick always clicks the head of
    /// this list.
    /// </summary>
    private List<ClickRewardItem> itemList = new List<ClickRewardItem>();


    public ClickRewardController(LSharpBehavior behavior) : base(behavior)
    {
        Instance = this;

        mBehavior.GetLabel("HitLabel").text = LanguageTool.GetText("explore_pirate_get_hit");

        rewardGrid = mBehavior.GetChildComponent<UIGridEx>("RewardGrid");
        rewardGrid.onInitializeItem = OnInitializeRewardItem;

        boxPos = mBehavior.GetCtrl("BoxPos");
    }

    public static ClickRewardController Instance { get; private set; }

    public static ClickRewardController CreateCloseUp(SystemDelegate.VoidDelegate onFinish, RewardInfo reward, RewardInfo buildReward = null)
    {
        ClickRewardController ctrl = Create(onFinish, reward, buildReward);

        ctrl.GetComponent<CloseUpMaskLayerProducer>().enabled = true;

        return ctrl;
    }

    public static ClickRewardController CreateMask(RewardInfo reward, SystemDelegate.VoidDelegate onFinish, RewardInfo buildReward = null, bool transparent = false)
    {
        ClickRewardController ctrl =  Create(onFinish, reward, buildReward);

        // The close-up mask is removed outright so that only the plain mask layer producer stays
        // active on this variant.
        Object.DestroyImmediate(ctrl.GetComponent<CloseUpMaskLayerProducer>());

        ctrl.GetComponent<MaskLayerProducer>().Transparent = transparent;

        ctrl.GetComponent<MaskLayerProducer>().enabled = true;

        return ctrl;
    }

    private static ClickRewardController Create(SystemDelegate.VoidDelegate onFinish, RewardInfo reward, RewardInfo buildReward = null)
    {
        var obj = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);

        var ctrl = LSharpHelper.GetLSharp<ClickRewardController>(obj);

        ctrl.Init(onFinish, reward, buildReward);

        return ctrl;
    }


    private void Init(SystemDelegate.VoidDelegate onFinish, RewardInfo reward, RewardInfo buildReward)
    {
        OnFinish = onFinish;

        rewardInfo = reward;
        buildRewardInfo = buildReward;

        // The grid needs a slot for every normal reward plus every building reward, when building
        // rewards are given.
        int totalNum = rewardInfo.GetItems().Count;

        if (buildReward != null)
        {
            totalNum += buildReward.GetItems().Count;
        }

        rewardGrid.Resize(totalNum);

        // The auto-click coroutine starts only after the grid has been sized, so itemList is
        // already populated.
        StartCoroutine(_AutoClick());
    }

    public override void OnDestroy()
    {
        Instance = null;

        base.OnDestroy();
    }

    private void OnInitializeRewardItem(GameObject obj, int index)
    {
        int currencyNum = rewardInfo.GetItems().Count;

        var ctrl = LSharpHelper.GetLSharp<ClickRewardItem>(obj);

        // Slots below the normal-reward count use normal rewards; later slots are offset into the
        // building list. With 3 normal and 2 building rewards, slot 4 maps to building item 1.
        if (index < currencyNum)
        {
            ctrl.Init(rewardInfo.GetItems()[index]);
        }
        else
        {
            ctrl.InitBuild(buildRewardInfo.GetItems()[index - currencyNum]);
        }

        itemList.Add(ctrl);
    }


    public void RemoveItem(ClickRewardItem item)
    {
        itemList.Remove(item);

        // The panel ends and OnFinish fires only when the list first becomes empty.
        if (itemList.Count == 0)
        {
            gameObject.GetComponent<UIComponent>().End();

            if (OnFinish != null)
            {
                OnFinish();
            }
        }
    }

    public void ResetToCenter()
    {
        mBehavior.GetLabel("HitLabel").gameObject.SetActive(false);

        // The grid is reparented to the panel root and centred.
        rewardGrid.transform.parent = transform;
        rewardGrid.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// 初始化宝箱
    /// </summary>
    public void InitBox(BoxQuality quality)
    {
        BoxController ctrl = BoxController.Create(boxPos);

        ctrl.InitEffect(GetComponent<UIPanel>());

        ctrl.Init(quality);

        ctrl.PlayDrop();

        // The item animations are staggered by 0.4 s after a 2 s lead, so item 0 starts at 2 s and
        // item 3 at 3.2 s.
        for (int i = 0; i < itemList.Count; i++)
        {
            itemList[i].PlayAnim(2f + 0.4f * i);
        }
    }

    private IEnumerator _AutoClick()
    {
        yield return new WaitForSeconds(startWaitTime);

        float time = 0;

        while (itemList.Count > 0)
        {
            // Once the timer reaches one second, the head item is clicked; that click removes it
            // from itemList, so the next pass targets the following item.
            if (time >= waitTime)
            {
                time = 0;
                
                itemList[0].OnItemClick();
            }

            time += Time.deltaTime;

            yield return 0;
        }
    }
}

}
