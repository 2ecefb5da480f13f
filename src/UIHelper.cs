/*
 * Static helpers for NGUI screens. They fit sprites into a box, reparent or find children, and
 * project a world target into UI space. They also apply label color presets through ColorUtil,
 * read the playing animation, remove list elements by predicate, and shift render sorting orders.
 * A virtual screen size is derived from a fixed 1280 width and the UI camera's aspect, and it is
 * cached in static fields once computed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween.Path;
using UnityEngine;
using System.Collections;

	public static class UIHelper
	{
        /// <summary>
        /// Virtual UI width. ScreenWidth reports it once a UI camera exists, and ScreenHeight
        /// scales the camera's pixel height to it.
        /// </summary>
        public const float SCREEN_WIDTH = 1280.0f;
        /// <summary>
        /// Zero means not yet computed. Once set, the value is never recomputed, even if the camera
        /// changes size.
        /// </summary>
        static int screenHeight = 0;
        static int screenWidth = 0;
    
        public static void AdaptiveSprite(UIBasicSprite sprite)
        {
            // The sprite's current size serves as the box it must fit inside.
            AdaptiveSprite(sprite,sprite.width,sprite.height);
        }
    
        public static void AdaptiveSprite(UIBasicSprite sprite, int maxWidth, int maxHeight)
        {
            // 猛击,需要的是宽受限。高受限，对应的图片需要的比例必须确保一个为第一阈值，另一个不能小于第二阈值，为了效果最大化，不考虑变形
            sprite.keepAspectRatio = UIWidget.AspectRatioSource.Free;

            // Box 200x100 gives ratio_max 2. A native 400x100 sprite (ratio 4) gets width 200 with
            // height following to 50. A native 100x100 sprite (ratio 1) gets height 100 with width
            // following to 100.
            float ratio_max = (float)maxWidth / maxHeight;
            sprite.MakePixelPerfect();
            if (sprite.aspectRatio > ratio_max)
            {
                //约束高度，不然高度会变形
                sprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
                sprite.width = maxWidth;
            }
            else
            {
                //约束边框，不然宽度会变形
                sprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
                sprite.height = maxHeight;
            }
        }
    
        public static void ResetTransform(this GameObject target, GameObject parent, bool isLayer = true)
        {
            var t = target.transform;
            // Local position, rotation and scale are reset after reparenting, so the object sits
            // at the parent's origin at unit scale.
            t.parent        = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale    = Vector3.one;

            if (isLayer)
            {
                // Inactive descendants are included, so the whole subtree takes the parent's layer
                // and is drawn by the camera for that layer.
                var trans = target.GetComponentsInChildren<Transform>(true);
                for (var i = 0; i < trans.Length; i++)
                {
                    trans[i].gameObject.layer = parent.layer;
                }
            }
        }

        public static void FollowTarget(GameObject source, Transform target)
        {
            // The camera that renders the target projects it to the screen, and the camera that
            // renders the source maps that point back into its own world. The point is then
            // expressed in the source parent's local space with z flattened, so source must have a
            // parent.
            var followCamera = NGUITools.FindCameraForLayer(target.gameObject.layer);
            var worldCamera = NGUITools.FindCameraForLayer(source.layer);
            var screenPos = followCamera.WorldToScreenPoint(target.position);
            screenPos = worldCamera.ScreenToWorldPoint(screenPos);
            screenPos = source.transform.parent.InverseTransformPoint(screenPos);
            screenPos.z = 0;
            source.transform.localPosition = screenPos;
        }
    
        public static GameObject FindChildDeep(this GameObject parent, string childName)
        {
            // The search includes the parent itself and inactive children and returns the first
            // exact name match in that order, or null if none matches.
            var allInChild = parent.transform.GetComponentsInChildren<Transform>(true);
            foreach (var t in allInChild)
            {
                if (t.name.Equals(childName))
                    return t.gameObject;
            }
            return null;
        }
    
        // 酒馆格子名称品质变化。
        public static void FullStatus(UILabel label, ColorType outlineColor = ColorType.RedOutline)
        {
            label.color = ColorUtil.ColorFactory(ColorType.Red);
            label.effectColor = ColorUtil.ColorFactory(outlineColor);
        }

        public static void NormalStatus(UILabel label, ColorType outlineColor)
        {
            label.color = ColorUtil.ColorFactory(ColorType.WhiteNormal);
            label.effectColor = ColorUtil.ColorFactory(outlineColor);
        }
        public static void NormalStatusYellowBtn(UILabel label)
        {
            label.color = ColorUtil.ColorFactory(ColorType.WhiteNormal);
            label.effectColor = ColorUtil.ColorFactory(ColorType.YellowOutLine);
        }

        public static void EnoughStatus(UILabel label)
        {
            label.color = ColorUtil.ColorFactory(ColorType.GreenHover);
            label.effectColor = ColorUtil.ColorFactory(ColorType.GreenOutline);
        }
    
        public static AnimationState GetPlayingAniState(Animation ani)
        {
            if (ani != null)
            {
                // Returns the first state reported playing in the Animation's own enumeration
                // order. The result is null when nothing plays or ani is null, and
                // GetPlayingAniClipName turns that into an empty string.
                foreach (AnimationState state in ani)
                {
                    if (ani.IsPlaying(state.name))
                    {
                        return state;
                    }
                }
            }
            return null;
        }

        public static string GetPlayingAniClipName(Animation ani)
        {
            var state = GetPlayingAniState(ani);
            if (state != null)
            {
                return state.clip.name;
            }
            return string.Empty;
        }
        
        public static void RemoveElements<T>(this IList<T> source, Func<T, bool> filter, Action<T> method = null)
        {
            if (source.IsReadOnly)
            {
                BJDebug.LogCR("IList<T> is ReadOnly array");
                return;
            }
            // Positions are taken while enumerating, so duplicate values keep their own indices.
            var list = source.Select((d, idx) => new { d, idx }).Where(p => filter(p.d)).Select(p => p.idx).ToList();
            // Indices are sorted ascending and removed from the highest down, so each removal
            // leaves the indices still to remove valid. Matches at 1 and 3 in [a, b, c, d] remove
            // d, then b, leaving [a, c], and method sees d before b.
            list.Sort();
            for (var i = list.Count - 1; i >= 0; i--)
            {
                if (method != null)
                {
                    method(source[list[i]]);
                }
                source.RemoveAt(list[i]);
            }
        }

        private static Camera uiCamera
        {
            get
            {
                // Prefers the camera handling the current UI event and otherwise falls back to the
                // first Camera under the UIManager instance.
                var camera = UICamera.currentCamera;
                if (camera == null)
                {
                    camera = UIManager.GetInstance().GetComponentInChildren<Camera>();
                }
                return camera;
            }
        }
        
        public static int ScreenWidth
        {
            get
            {
                if (screenWidth == 0 && uiCamera != null)
                {
                    // The camera is only required to exist here, because the width is always the
                    // fixed virtual width.
                    screenWidth = (int)SCREEN_WIDTH;
                }

                return screenWidth;
            }
        }

        public static int ScreenHeight
        {
            get
            {
                if (screenHeight == 0 && uiCamera != null)
                {
                    // A 1920x1080 camera gives 1080 * 1280 / 1920 = 720.
                    screenHeight = (int)(uiCamera.pixelHeight*SCREEN_WIDTH/uiCamera.pixelWidth);
                }

                return screenHeight;
            }
        }

        public static bool IsPositionInScreen(Vector3 screenPos)
        {
            // The bounds are strict, so points on an edge count as outside. While no UI camera
            // exists both sizes are 0, so every point is outside.
            return (screenPos.x > 0 && screenPos.x < ScreenWidth && screenPos.y > 0 && screenPos.y < ScreenHeight);
        }

        public static float Angle(Vector2 f, Vector2 t)
        {
            // Vector2.Angle is unsigned, from 0 to 180. The sign is set by the raw x difference: f
            // = (0, 1) and t = (1, 0) give 90, and since t.x - f.x > 0 the result is -90.
            float angle = Vector2.Angle(f.normalized, t.normalized);
            if (t.x - f.x > 0)
            {
                angle = -angle;
            }

            return angle;
        }

        /// <summary>
        /// 按照名字的长短进行比较，1、名字短的gameObject小于名字长的，2、如果长度一样，则按照字典调序
        /// </summary>
        public static int CompareToName(Transform t1, Transform t2)
        {
            // Length decides first, so "item2" comes before "item10", unlike a plain string
            // comparison. Names of equal length fall back to string.CompareTo.
            var result = t1.name.Length.CompareTo(t2.name.Length);
            return result != 0 ? result : t1.name.CompareTo(t2.name);
        }

        /// <summary>
        /// 按照名字的长短进行比较，1、名字短的gameObject小于名字长的，2、如果长度一样，则按照字典调序
        /// 由于是用来做排序，越小的在LayerOrder中越靠后，为了比较，需要颠倒下顺序
        /// </summary>
        public static int CompareToReverse(Transform t1, Transform t2)
        {
            return CompareToName(t1, t2) * -1;
        }
        
        /// <summary>
        /// 调整ui的渲染顺序，其sortingOrder为正数表示下移sortingOrder，否则上移sortingOrder。
        /// </summary>
        public static void SetPanelSortingOrder(UIPanel panel, int sortingOrder)
        {
            if (panel != null)
            {
                // The list includes panel itself, but only its descendant panels have their own
                // sortingOrder shifted.
                var panel_list = panel.GetComponentsInChildren<UIPanel>(true);
                foreach (var item in panel_list)
                {
                    if (item != panel)
                    {
                        item.sortingOrder += sortingOrder;
                    }

                    // Renderers are gathered from the whole tree for each panel and moved only
                    // when their nearest panel is that one, so each is moved by the offset once.
                    var rendrer_list = panel.GetComponentsInChildren<Renderer>(true);
                    foreach (var render in rendrer_list)
                    {
                        if (render.GetComponentInParent<UIPanel>() != item)
                            continue;

                        render.sortingOrder += sortingOrder;
                    }
                }
            }
        }
        
        public static void SetLabelType(UILabel label, ColorType colorTint, ColorType effect = ColorType.WhiteNormal, UILabel.Effect effectStyle = UILabel.Effect.Outline8AndShadow)
        {
            label.color       = ColorUtil.ColorFactory(colorTint);
            label.effectColor = ColorUtil.ColorFactory(effect);
            label.effectStyle = effectStyle;
        }
        
        public static void SetGrayBtnLabel(UILabel label)
        {
            SetLabelType(label, ColorType.WhiteNormal, ColorType.GrayBtnOutline);
        }

        public static void SetYellowBtnLabel(UILabel label)
        {
            SetLabelType(label, ColorType.WhiteNormal, ColorType.YellowOutLine);
        }

        public static void SetGreenBtnLabel(UILabel label)
        {
            SetLabelType(label, ColorType.WhiteNormal, ColorType.GreenBtnOutline);
        }
    
        public static void SetPurpleBtnLabel(UILabel label)
        {
            SetLabelType(label, ColorType.WhiteNormal, ColorType.PurpleBtnOutline);
        }
    
        public static void SetBlueBtnLabel(UILabel label)
        {
            SetLabelType(label, ColorType.WhiteNormal, ColorType.BlueBtnOutline);
        }
    
        public static void SetBlueOutlineLabel(UILabel label)
        {
            SetLabelType(label, ColorType.WhiteNormal, ColorType.BlueOutline);
        }
    
        /// <summary>
        /// Presets that pass Effect.None still set effectColor, but no outline or shadow is drawn
        /// with it.
        /// </summary>
        public static void SetBrownLabel(UILabel label)
        {
            SetLabelType(label, ColorType.Brown, ColorType.WhiteNormal, UILabel.Effect.None);
        }

        public static void SetGreenLabel(UILabel label)
        {
            SetLabelType(label, ColorType.WhiteNormal, ColorType.GreenTitle);
        }

        public static void SetDarkGreenLabel(UILabel label)
        {
            SetLabelType(label, ColorType.DarkGreen, ColorType.WhiteNormal, UILabel.Effect.None);
        }
    
        public static void SetRedNormalLabel(UILabel label)
        {
            SetLabelType(label, ColorType.RedNomal, ColorType.WhiteNormal, UILabel.Effect.None);
        }
    
        public static void SetReddishLabel(UILabel label)
        {
            SetLabelType(label, ColorType.Reddish, ColorType.WhiteNormal, UILabel.Effect.None);
        }

        public static void SetRedBrown(UILabel label)
        {
            SetLabelType(label, ColorType.RedBrown, ColorType.WhiteNormal, UILabel.Effect.None);
        }

        public static void SetDeepBlue(UILabel label)
        {
            SetLabelType(label, ColorType.DeepBlue, ColorType.WhiteNormal, UILabel.Effect.None);
        }
    
        public static void SetDeepGray(UILabel label)
        {
            SetLabelType(label, ColorType.DeepGray, ColorType.WhiteNormal, UILabel.Effect.None);
        }
    
        public static void SetRedTitleLabel(UILabel label)
        {
            SetLabelType(label, ColorType.WhiteNormal, ColorType.TitleRedOutline);
        }
    
        public static void HoPathInvert(HOPath path)
        {
            // Every point is negated in place, mirroring the path through its origin on all three
            // axes.
            for (int i = 0; i < path.Points.Length; ++i)
            {
                path.Points[i] = -path.Points[i];
            }
        }
	}
