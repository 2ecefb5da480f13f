/*
 * Shows the ocean selection panel and, after the player picks an ocean, hands it to
 * WorldMapManager when the panel is destroyed. The constructor looks up controls, hides the close
 * button, wires the four ocean buttons, localises labels, starts the opening animation and plays
 * the open sound. The panel fades in from alpha 0 over 0.3 s, then shows the clip panel and slides
 * the two axis points outward over 0.4 s before revealing the close button. A pick that passes the
 * level, ocean and already-current checks is stored, a reverse cloud animation then ends the UI
 * component, and OnDestroy performs the actual entry.
 */
using System;
using System.Timers;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Core;

namespace Base
{
    /// <summary>
    /// 世界地图海域选择
    /// </summary>
    public class WorldMapSelectController : LMonoBehaviour
    {
        private const string GUI_PATH = "WorldMapSelectPanel";
        private const float MOVE_DISTANCE = 538; //窗口左右移动的距离
        GameObject leftAxis;
        GameObject rightAxis;
        GameObject clipPanel;
        GameObject closeBtn;
        UIButton pacificBtn;
        UIButton atlanticBtn;
        UIButton indianBtn;
        UIButton arcticBtn;
        /// <summary>
        /// Ocean picked by EnterOcean and read in OnDestroy.
        /// </summary>
        OceanType enterOcean;

        public WorldMapSelectController(LSharpBehavior behavior) : base(behavior)
        {
            leftAxis = mBehavior.GetCtrl("AxisLeftPoint");
            rightAxis = mBehavior.GetCtrl("AxisRightPoint");
            clipPanel = mBehavior.GetCtrl("ClipPanel");
            closeBtn = mBehavior.GetCtrl("CloseBtn");
            // Stays hidden until the slide animation in OpenAni completes.
            closeBtn.SetActive(false);

            pacificBtn = mBehavior.GetBtn("PacificBtn");
            atlanticBtn = mBehavior.GetBtn("AtlanticBtn");
            indianBtn = mBehavior.GetBtn("IndianBtn");
            arcticBtn = mBehavior.GetBtn("ArcticBtn");

            EventDelegate.Add(pacificBtn.onClick, delegate
            {
                EnterOcean(OceanType.Pacific);
            });
            EventDelegate.Add(atlanticBtn.onClick, delegate
            {
                EnterOcean(OceanType.Atlantic);
            });
            EventDelegate.Add(indianBtn.onClick, delegate
            {
                EnterOcean(OceanType.Indian);
            });
            EventDelegate.Add(arcticBtn.onClick, delegate
            {
                EnterOcean(OceanType.Arctic);
            });

            mBehavior.GetLabel("WorldMapLabel").text = LanguageTool.GetText(LanguageWorldMapKeys.world_map);
            mBehavior.GetLabel("PacificLabel").text = LanguageTool.GetText(LanguageWorldMapKeys.pacific);
            mBehavior.GetLabel("AtlanticLabel").text = LanguageTool.GetText(LanguageWorldMapKeys.atlantic);
            mBehavior.GetLabel("IndianLabel").text = LanguageTool.GetText(LanguageWorldMapKeys.indian);
            mBehavior.GetLabel("ArcticLabel").text = LanguageTool.GetText(LanguageWorldMapKeys.arctic);
            AlpahAni();

            AudioManager.Instance.PlaySound("world_map_select_open");
        }
        /// <summary>
        /// 创建
        /// </summary>
        public static void Create()
        {
            AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
        }
        /// <summary>
        /// 透明度动画
        /// </summary>
        void AlpahAni()
        {
            clipPanel.SetActive(false);
            float duration = 0.3f;
            // HOTween.From animates alpha from 0 up to the panel's current value; OpenAni is
            // chained on completion, so the clip panel stays hidden until then.
            HOTween.From(GetComponent<UIPanel>(), duration, new TweenParms().Prop("alpha", 0).OnComplete(OpenAni));
        }
        /// <summary>
        /// 开启窗口动画
        /// </summary>
        void OpenAni()
        {
            clipPanel.SetActive(true);
            float aniTime = 0.4f;
            EaseType easeType = EaseType.EaseInOutQuart;
            // The left point moves to x = -538 and the right point to x = +538 in local space,
            // with the same duration and easing.
            HOTween.To(leftAxis.transform, aniTime, new TweenParms().Prop("localPosition", new Vector3(-MOVE_DISTANCE, 0, 0)).Ease(easeType));
            HOTween.To(rightAxis.transform, aniTime, new TweenParms().Prop("localPosition", new Vector3(MOVE_DISTANCE, 0, 0)).Ease(easeType).OnComplete(delegate
            {
                closeBtn.SetActive(true);
            }));
        }
        /// <summary>
        /// 进入海域
        /// </summary>
        void EnterOcean(OceanType type)
        {
            // Checks run in order: player level, then only Pacific is allowed, then the current
            // ocean is refused while WorldMapController exists.
            if (PlayerLevelManager.Instance.currentLevel < WorldMapManager.Instance.WORLD_MAP_OPEN_LEVEL)
            {
                ConfirmDlg.CreateInfo(string.Format(LanguageTool.GetText("world_map_lock_desc"), WorldMapManager.Instance.WORLD_MAP_OPEN_LEVEL));
                return;
            }

            if (type != OceanType.Pacific)
            {
                WeakTipController.Create(LanguageTool.GetText("ocean_not_open"));
                return;
            }
            if (WorldMapController.Instance != null && type == WorldMapManager.Instance.LastOcean)
            {
                WeakTipController.Create(LanguageTool.GetText("is_cur_open"));
                return;
            }

            // Storing the type is what makes OnDestroy enter the ocean; the UI is ended once the
            // cloud animation completes.
            enterOcean = type;

            CloudAnimationController ctrl = CloudAnimationController.Create();
            ctrl.PlayReverse(delegate
            {
                mBehavior.GetComponent<UIComponent>().End();
            });
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            // Entry is deferred to destruction and skipped while enterOcean is None.
            if (enterOcean != OceanType.None)
            {
                WorldMapManager.Instance.EnterOcean(enterOcean);
            }
        }
    }
}
