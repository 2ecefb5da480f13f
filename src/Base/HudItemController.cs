/*
 * HudItemController is a singleton, built by Setup, that places HUD objects over scene objects.
 * Create puts typed tip prefabs under one follower container per anchor transform and can add a
 * click callback. RemoveHudItem destroys that container with everything in it. Other methods
 * handle the editor tool with its fill animation, the check tools, cost and environment tips, and
 * flash items with timers. A collect animation flies a building icon into the bottom-left UI.
 * Clear drops the anchor map and the singleton so that Setup can run again.
 */
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;
using UnityEngine;

namespace Base
{
    public class HudItemController : LMonoBehaviour
    {
        private HudItemController(LSharpBehavior behavior)
            : base(behavior)
        {
            // Maps each anchor transform to one container that follows it; all HUD items for that
            // anchor share the container.
            mHudDict = new Dictionary<Transform, GameObject>();

            // Prefab paths for each HUD type. Create throws for any type missing here, such as
            // Flash; CreateFlashItem builds that type separately.
            typeToPath = new Dictionary<HUDItemType, string>
                         {
                             {HUDItemType.Res, "ProductionTip"},
                             {HUDItemType.TradePort, "TradeTip"},
                             {HUDItemType.CostTip, "CostTip"},
                             {HUDItemType.EnvTip, "EnvTip"},
                             {HUDItemType.RoleTip, "RoleTip"},
                             {HUDItemType.ExchangeTip, "ExchangeTip"},
                             {HUDItemType.TreeTip, "TreeTip"},
                             {HUDItemType.BallTip, "BallTip"},
                             {HUDItemType.ConstrCentreTip, "ConstrCentreTip"},
                             {HUDItemType.TaskTip, "TaskTip"},
                             {HUDItemType.RecoverTip, "RecoverTip"},
                             {HUDItemType.FestivalTip, "FestivalTip"},
                         };

            mContainer = mBehavior.GetCtrl("HudItem");

            mEditorTool = mBehavior.GetCtrl("EditorTool");
            mCheckTools = BaseBehavior.GetControllerObj<CheckTools>(mBehavior.GetCtrl("CheckTools"));

            mCollectBuildIcon = mBehavior.GetSprite("CollectBuildIcon");
        }

        public static void Setup(LSharpBehavior behavior)
        {
            // Builds the singleton only once; later calls do nothing until Clear resets Instance.
            if (Instance == null)
            {
                Instance = new HudItemController(behavior);
            }
        }

        public static HudItemController Instance { get; private set; }

        /// <summary>
        /// 创建UI
        /// </summary>
        /// <param name="anchor">绑定对象</param>
        /// <param name="type">那个控制器型</param>
        /// <param name="callback">点击回调函数</param>
        /// <returns></returns>
        public GameObject Create(Transform anchor, HUDItemType type, EventDelegate.Callback callback = null)
        {
            GameObject grid;
            // The first item for an anchor creates its follower container, named after the
            // anchor's parent; later items reuse that container.
            if (!mHudDict.ContainsKey(anchor))
            {
                grid = NGUITools.AddChild(mContainer);
                grid.name = anchor.parent.name;
                FollowTarget.Add(anchor, grid);
                mHudDict.Add(anchor, grid);
            }
            else
            {
                grid = mHudDict[anchor];
            }

            // Every call creates a new item, even when the anchor already has one of this type.
            GameObject hudGameObj = AssetBundleLoad.Instance.CreateGameObject(typeToPath[type]);
            UIHelper.ResetTransform(hudGameObj, grid);
            hudGameObj.SetActive(true);
            hudGameObj.name = grid.name + "_" + type;
            EffectHelper.AdjustModel(hudGameObj);
            // An object without a UIButton gets one, so the callback has an onClick list to join.
            if (callback != null)
            {
                UIButton btn = hudGameObj.GetComponent<UIButton>();
                if (btn == null)
                {
                    btn = hudGameObj.AddComponent<UIButton>();
                }
                EventDelegate.Add(btn.onClick, callback);
            }
            return hudGameObj;
        }

        public void RemoveHudItem(Transform anchor)
        {
            if (mHudDict.ContainsKey(anchor))
            {
                GameObject hud = mHudDict[anchor];
                // Destroying the container removes every HUD item created for this anchor; unknown
                // anchors are ignored.
                Object.DestroyImmediate(hud);
                mHudDict.Remove(anchor);
            }
        }

        /// <summary>
        /// 添加位置移动动画组件
        /// </summary>
        /// <param name="obj"></param>
        public void AddTweenPosition(GameObject obj)
        {
            TweenPosition tweenPos = obj.GetComponent<TweenPosition>();
            if (tweenPos == null)
            {
                tweenPos = obj.AddComponent<TweenPosition>();
            }
            // Eases back and forth between y = -10 and y = +10 in local space.
            tweenPos.method = UITweener.Method.EaseInOut;
            tweenPos.style = UITweener.Style.PingPong;
            tweenPos.from = new Vector3(0, -10, 0);
            tweenPos.to = new Vector3(0, 10, 0);
        }

        /// <summary>
        /// 创建编辑工具按钮
        /// </summary>
        /// <param name="anchor">绑定对象</param>
        /// <param name="callback">控制器启动回调</param>
        /// <param name="withAnim">是否动画出现</param>
        public void CreateEditorTool(Transform anchor, TweenDelegate.TweenCallback callback, bool withAnim = true)
        {
            // The single shared editor tool object is moved to follow the new anchor.
            FollowTarget.Add(anchor, mEditorTool);
            GameObject editorToolX = mEditorTool.transform.FindChild("EditorToolX").gameObject;
            if (withAnim)
            {
                mEditorTool.SetActive(true);
                var editorToolBg = mEditorTool.GetComponent<UISprite>();
                editorToolBg.fillAmount = 1;
                editorToolX.SetActive(false);
                // When the 0.18-second fill from 1 to 0 completes, the close button appears and
                // the callback runs. Without animation, both happen at once.
                mEditorplayAction = new Sequence(new SequenceParms().OnComplete(() =>
                                                                                {
                                                                                    editorToolX.SetActive(true);
                                                                                    callback();
                                                                                }));

                mEditorplayAction.Append(HOTween.To(editorToolBg, 0.18f, new TweenParms().Prop("fillAmount", 0)));
                mEditorplayAction.Play();
            }
            else
            {
                mEditorTool.SetActive(true);
                editorToolX.SetActive(true);
                callback();
            }
        }

        /// <summary>
        /// 隐藏编辑工具
        /// </summary>
        public void HideEditorTool()
        {
            mEditorTool.SetActive(false);
            // Stops the sequence stored by CreateEditorTool if it is still running.
            if (mEditorplayAction != null)
                mEditorplayAction.Kill();
        }

        /// <summary>
        /// 创建查看工具
        /// </summary>
        /// <param name="anchor">绑定点</param>
        /// <param name="build">那个建筑物</param>
        public void CreateCheckTools(Transform anchor, Building build)
        {
            FollowTarget.Add(anchor, mCheckTools.gameObject);
            mCheckTools.Show(build);
        }

        /// <summary>
        /// 收取动画
        /// </summary>
        /// <param name="build">建筑物</param>
        public void CreateCollectBack(Building build)
        {
            // Converts the building's world position to screen coordinates with the main camera.
            // It then converts back to world coordinates with the camera UICamera finds for layer
            // 5, so the icon starts over the building.
            Vector3 basePosition = Camera.main.WorldToScreenPoint(build.transform.position);
            var position = UICamera.FindCameraForLayer(5).GetComponent<Camera>().ScreenToWorldPoint(basePosition);
            CreateCollectBack(build.config.Id, position);
        }

        public void CreateCollectBack(int buildConfigId, Vector3 position, SystemDelegate.VoidDelegate onComplete = null)
        {
            // The icon is a copy of mCollectBuildIcon placed under the first child of
            // BottomLeftGrid. Its sprite is named by the config id.
            mCollectIcon = NGUITools.AddChild(MainUIController.Instance.BottomLeftGrid.transform.GetChild(0).gameObject,
                mCollectBuildIcon.gameObject);
            mCollectIcon.GetComponent<UISprite>().spriteName = buildConfigId.ToString();
            mCollectIcon.GetComponent<UISprite>().MakePixelPerfect();
            mCollectIcon.transform.localScale = 0.2f*Vector3.one;

            mCollectIcon.transform.position = new Vector3(position.x, position.y, 0);
            mCollectIcon.SetActive(true);

            // The local copy is captured because the next call overwrites mCollectIcon, and each
            // sequence must destroy its own icon.
            GameObject collectIcon = mCollectIcon;
            Sequence mPlayAction = new Sequence(new SequenceParms().OnComplete(() =>
                                                                               {
                                                                                   Object.DestroyImmediate(collectIcon);
                                                                                   if (onComplete != null)
                                                                                       onComplete();
                                                                               }));
            // For the first second the icon follows a curve through two points relative to its
            // start while growing from 0.2 to 0.7 scale. For example, a start of (100, 0) gives
            // (150, 46) and (170, -25). For the second second it moves to its parent's origin
            // while shrinking to zero.
            Vector3[] wayPoints = new Vector3[3];
            wayPoints[0] = mCollectIcon.transform.localPosition;
            //动画点1
            wayPoints[1] = wayPoints[0] + new Vector3(50f, 46.0f);
            //动画点2
            wayPoints[2] = wayPoints[0] + new Vector3(70f, -25f);
            //动画出现
            var tweenParms = new TweenParms();
            tweenParms.Prop("localPosition", new PlugVector3Path(wayPoints, PathType.Curved));
            tweenParms.Prop("localScale", 0.7f*Vector3.one);
            mPlayAction.Append(HOTween.To(mCollectIcon.transform, 1, tweenParms));
            mPlayAction.Append(HOTween.To(mCollectIcon.transform, 1,
                new TweenParms().Prop("localPosition", Vector3.zero).Prop("localScale", Vector3.zero).Ease(
                    EaseType.EaseInOutQuad)));
            mPlayAction.Play();
        }

        public void CreateCostTip(Transform t, KnapsackItem item)
        {
            GameObject costTip = Create(t, HUDItemType.CostTip);
            costTip.GetComponent<UISprite>().spriteName = GlobalFormat.KnapsackItemFormat(item.GetItemType());
            var mCountLbl = costTip.GetComponentInChildren<UILabel>();
            mCountLbl.text = "-" + item.GetNum();
            // The count shows only above one, so a cost of 1 shows the icon alone.
            mCountLbl.enabled = item.GetNum() > 1;
            // The tip destroys itself when its tween finishes.
            EventDelegate.Add(costTip.GetComponent<UITweener>().onFinished, () => Object.DestroyImmediate(costTip));
        }
        
        public void CreateEnvTip(Transform t, bool env, int value)
		{
			// The env flag picks between two leaf sprites, and the value is shown with a plus
			// sign.
			string iconStr = env ? "leaf_env" : "leaf_develop";
			GameObject costTip = Create(t, HUDItemType.EnvTip);
            UISprite icon = costTip.GetComponent<UISprite>();
			icon.spriteName = iconStr;
            icon.MakePixelPerfect();
			UILabel mCountLbl = costTip.GetComponentInChildren<UILabel>();
			mCountLbl.text = "+" + value;
			MainUIController.Instance.FlyEnv(costTip.transform);
		}

        /// <summary>
        /// 增加带进度条的Hud
        /// </summary>
        /// <param name="countDown"></param>
        /// <param name="totalTime"></param>
        /// <param name="anchor"></param>
        /// <returns></returns>
        public FlashItem CreateFlashItem(string name, float countDown, float totalTime, Transform anchor)
        {
            // Flash items bypass mHudDict. Each one gets its own object under mContainer, named
            // after HUDItemType.Flash, and follows anchor through its Follow target.
            GameObject go = NGUITools.AddChild(mContainer);
            FlashItem item = FlashItem.Create(go, name);
            go.name = HUDItemType.Flash.ToString();
            item.RefreshTime(countDown, totalTime);
            item.Follow.Target = anchor;
            return item;
        }

        public void Clear()
        {
            // Empties the anchor map without destroying the objects and resets Instance, so Setup
            // can build a new controller.
            mHudDict.Clear();
            Instance = null;
        }

        /// <summary>
        /// Hud UI 缓存池
        /// </summary>
        private Dictionary<Transform, GameObject> mHudDict;

        private GameObject mContainer;
        private GameObject mEditorTool;
        private CheckTools mCheckTools;

        private UISprite mCollectBuildIcon;
        private Dictionary<HUDItemType, string> typeToPath;
        private Sequence mEditorplayAction;
        private GameObject mCollectIcon;
    }
}
