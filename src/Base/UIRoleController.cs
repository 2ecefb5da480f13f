/*
 * Shows a configured role model inside a clickable UI root and plays its animations. The
 * constructor creates the root prefab under this object and routes its button click to
 * OnRoleClick. Init must run before any play or positioning call, because it loads the config,
 * rebuilds the model and caches the Animation that the play methods use. Play requests share one
 * coroutine slot, so a new request stops the previous sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
    public class UIRoleController : LMonoBehaviour
    {
        private const string GUI_PATH = "PreRole";

        public SystemDelegate.VoidDelegate onRoleClick;
        public SystemDelegate.VoidDelegate onClickFinish;
        private Animation anim;
        public string clickAnim = "click";
        public List<string> animList = new List<string>();
        private int animIndex = 0;
        private UIRoleConfig roleConfig;
        private Transform root;
        private Coroutine clickCoroutine;

        public UIRoleController(LSharpBehavior behavior) : base(behavior)
        {
            GameObject obj = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
            UIHelper.ResetTransform(obj, gameObject, true);
            root = obj.transform;
            EventDelegate.Add(root.GetComponent<UIButton>().onClick, OnRoleClick);
        }

        public static UIRoleController GetModelCtrl(GameObject obj)
        {
            // Reuses an existing controller on obj or adds one, so repeated calls do not stack
            // controllers.
            UIRoleController ctrl = LSharpHelper.GetLSharp<UIRoleController>(obj);
            if (ctrl == null)
            {
                LSharpBehavior b = LSharpHelper.AddLSharp<LSharpBehavior>(obj, "UIRoleController");
                ctrl = (UIRoleController)b.GetController();
            }
            return ctrl;
        }

        /// <summary>
        /// 初始化formatId
        /// </summary>
        public void Init(int id)
        {
            // With the same id already loaded, the model and pose stay as they are.
            if (roleConfig != null && roleConfig.ID == id)
            {
                return;
            }
            roleConfig = UIRoleManager.Instance.GetConfig(id);
            // Removes the previous model before the new one is created under root.
            NGUITools.DestroyChildren(root);
            GameObject modelObj = AssetBundleLoad.Instance.CreateGameObject(roleConfig.PreName);
            if (modelObj.GetComponent<SimObject>() != null)
            {
                // SimObject and BoxCollider are removed immediately, not at the end of the frame,
                // so the model is parented without them.
                UnityEngine.Object.DestroyImmediate(modelObj.GetComponent<SimObject>());
            }
            if (modelObj.GetComponent<BoxCollider>() != null)
            {
                UnityEngine.Object.DestroyImmediate(modelObj.GetComponent<BoxCollider>());
            }
            UIHelper.ResetTransform(modelObj, root.gameObject, true);
            modelObj.transform.localScale = new Vector3((float)roleConfig.Scale, (float)roleConfig.Scale, (float)roleConfig.Scale);
            // Names in HideList that match no child are skipped.
            for (int i = 0; i < roleConfig.HideList.Count; i++)
            {
                GameObject hideObj = UIHelper.FindChildDeep(root.gameObject, roleConfig.HideList[i]);
                if (hideObj != null)
                {
                    hideObj.SetActive(false);
                }
            }
            anim = GetComponentInChildren<Animation>();
            if (anim != null)
            {
                // AlwaysAnimate keeps the clips running even when the renderers are not visible.
                anim.cullingType = AnimationCullingType.AlwaysAnimate;
            }
            // New models start in the left pose.
            SetLeft();
        }

        /// <summary>
        /// 设置左位置朝向
        /// </summary>
        public void SetLeft()
        {
            root.transform.localEulerAngles = roleConfig.LeftEuler;
            root.transform.localPosition = roleConfig.LeftOffset;
        }

        /// <summary>
        /// 设置右位置朝向
        /// </summary>
        public void SetRight()
        {
            root.transform.localEulerAngles = roleConfig.RightEuler;
            root.transform.localPosition = roleConfig.RightOffset;
        }

        private void OnRoleClick()
        {
            if (onRoleClick != null)
            {
                onRoleClick();
            }
            // onRoleClick runs before the click animation starts.
            PlayClick();
        }

        public void PlayAnim(string animName, SystemDelegate.VoidDelegate onFinish)
        {
            Play(animName, false, onFinish);
        }

        public void PlayLoopAnim(string animName)
        {
            Play(animName, true);
        }

        private void Play(string animName, bool isLoop, SystemDelegate.VoidDelegate onFinish = null)
        {
            if (clickCoroutine != null)
            {
                // Stopping the earlier coroutine also drops its onFinish, which then never runs.
                StopCoroutine(clickCoroutine);
            }
            clickCoroutine = StartCoroutine(_Play(animName, isLoop, onFinish));
        }

        private IEnumerator _Play(string animName, bool isLoop, SystemDelegate.VoidDelegate onFinish)
        {
            // A clip already playing under this name is not stopped first.
            if (!animName.Equals(UIHelper.GetPlayingAniClipName(anim)))
            {
                anim.Stop();
            }

            if (!isLoop)
            {
                anim.wrapMode = WrapMode.Once;
                // If the clip is missing, nothing plays and onFinish runs without waiting.
                if (anim.GetClip(animName) != null)
                {
                    anim.GetClip(animName).wrapMode = WrapMode.Once;
                    anim.Play(animName);
                    // Polled once per frame until the clip stops.
                    while (anim.IsPlaying(animName))
                    {
                        yield return 1;
                    }
                }

                // The wrap mode returns to Loop after a one-shot, before onFinish runs.
                anim.wrapMode = WrapMode.Loop;
                if (onFinish != null)
                {
                    onFinish();
                }
            }
            else
            {
                anim.wrapMode = WrapMode.Loop;
                if (anim.GetClip(animName) != null)
                {
                    anim.GetClip(animName).wrapMode = WrapMode.Loop;
                    anim.Play(animName);
                    // Setting anim.clip makes this looping clip the component's default.
                    anim.clip = anim.GetClip(animName);
                }
            }
        }

        public void PlayNextAnim()
        {
            // The index advances before playing, so with three entries the first call plays entry
            // 1 and later calls play 2, 0, 1. An empty animList makes the modulo throw.
            animIndex++;
            animIndex %= animList.Count;
            anim.Stop();
            anim.Play(animList[animIndex]);
        }

        public void PlayClick()
        {
            Play(clickAnim, false, onClickFinish);
        }

        public void SetBoxCollider(bool enable)
        {
            // Targets the root prefab's collider, since Init removes the model's own BoxCollider.
            root.GetComponent<BoxCollider>().enabled = enable;
        }
    }
}
