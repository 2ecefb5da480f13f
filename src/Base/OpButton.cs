/*
 * A menu button configured from NavigationStepData. Create loads the prefab under a parent. Init
 * sets the icon, background and offset, hooks up the click and the per-id notify event, and keeps
 * the button hidden until the player reaches the step's level. A badge count comes from the
 * NotifyEvent delegate, and NotifyCheck shows it as a number label, a looping animation or both,
 * depending on OpBtnType. NotifyCheck runs when a handler is set and whenever NotifyManager
 * broadcasts this nav id. OnDestroy removes the listeners.
 */
using System;
using UnityEngine;
using Base;
using Object = UnityEngine.Object;
using Component = UnityEngine.Component;

namespace Base
{
	/// <summary>
	/// Picks how NotifyCheck shows the badge: Number shows the count label, Anim only plays the
	/// animation, and AnimAndNum does both.
	/// </summary>
	public enum OpBtnType
	{
		/// <summary>
		/// 数值类型
		/// </summary>
		Number,

		/// <summary>
		/// 动画类型
		/// </summary>
		Anim,

        /// <summary>
        /// 动画和数值
        /// </summary>
        AnimAndNum,
	}


    public class OpButton : LMonoBehaviour
    {
        /// <summary>
        /// Child names looked up by InitNotify.
        /// </summary>
        public const string notifyName = "notify";
        public const string notifyExclName = "notify_excl";
        public const string notifyValueName = "notify_value";
        private const string BTN_PATH = "PreOpBtn";

        private UISprite iconSpr;
        private UISprite Notify;
        private UISprite NotifyExcl;
        private UILabel NotifyValue;

        private Transform offsetTrans;
        public Transform OffsetTrans
        {
            get { return offsetTrans; }
        }

        UIButton mBtn;
        GameObject mBG1;
        GameObject mBG2;
        Animation notifyAnim;
        GameObject iconAnchor;
        /// <summary>
        /// True only while subscribed to level-up, so OnDestroy unsubscribes only then.
        /// </summary>
        bool addLevelUpListener;

        NavigationStepData mNavData;
        private SystemDelegate.VoidDelegate mClickDelegate;

        private OpBtnType opBtnType;

        /// <summary>
        /// Returns the badge count; while it is null, NotifyCheck does nothing.
        /// </summary>
        public SystemDelegate.VoidIntDelegate NotifyEvent;

        public OpButton(LSharpBehavior behavior)
            : base(behavior)
        {
            iconSpr = mBehavior.GetSprite("Icon");
            mBtn = mBehavior.GetComponent<UIButton>();
            mBG1 = mBehavior.GetCtrl("PreOpBtn_BG_1");
            mBG2 = mBehavior.GetCtrl("PreOpBtn_BG_2");
            notifyAnim = mBehavior.GetComponent<Animation>();
            // The notify animation loops until NotifyCheckAnim stops it.
            notifyAnim.wrapMode = WrapMode.Loop;
            iconAnchor = mBehavior.GetCtrl("IconAnchor");
            offsetTrans = mBehavior.GetCtrl("Offset").transform;
        }

        public static OpButton Create(NavigationStepData nav, GameObject parent)
        {
            GameObject obj = AssetBundleLoad.Instance.LoadObject<GameObject>(BTN_PATH, ".prefab");

            GameObject item = NGUITools.AddChild(parent, obj);
            OpButton controller = BaseBehavior.GetControllerObj<OpButton>(item);
            controller.Init(nav);
            return controller;
        }

        public static OpButton Create(int navId, GameObject parent)
        {
            var nav = NavigationDataManager.Instance.GetNavPathConfig(navId);
            return Create(nav, parent);
        }

        public void Init(NavigationStepData nav)
        {
            mNavData = nav;
            opBtnType = mNavData.btnType;

            // The nav id's text names both the icon sprite and the object, e.g. id 105 becomes
            // "105".
            string name = mNavData.id.ToString();
            iconSpr.spriteName = name;
            gameObject.name = name;
            iconSpr.MakePixelPerfect();
            iconSpr.pivot = UIWidget.Pivot.Bottom;

            offsetTrans.localPosition = nav.Offset;
            mBG1.SetActive(mNavData.iconBg == 1);
            mBG2.SetActive(mNavData.iconBg == 2);

            // The parent must carry a UITable or a UIGrid; a table takes precedence.
            UITable table = transform.parent.GetComponent<UITable>();
            if (table == null)
            {
                UIGrid grid = transform.parent.GetComponent<UIGrid>();
                grid.repositionNow = true;
            }
            else
            {
                table.repositionNow = true;
            }

            // InitNotify hides the badge parts. Its NotifyCheck does nothing unless a handler was
            // set already.
            InitNotify();
            EventDelegate.Add(mBtn.onClick, OnClickBtn);
            EventNotificationCenter.GetInstance().AddListener(NotifyManager.NotifyEventName(mNavData.id), NotifyCheck);

            // Buttons above the player's level stay hidden and wait for the level-up event.
            gameObject.SetActive((mNavData.level <= PlayerLevelManager.Instance.currentLevel));

            if (mNavData.level > PlayerLevelManager.Instance.currentLevel)
            {
                gameObject.SetActive(false);
                EventNotificationCenter.GetInstance().AddListener<int, int>("player_level_up", OnLevelUp);
                addLevelUpListener = true;
            }
        }

        /// <summary>
        /// Fires on each level-up until the required level is reached, then unsubscribes.
        /// </summary>
        void OnLevelUp(int pre, int cur)
        {
            if (mNavData.level <= cur)
            {
                gameObject.SetActive(true);
                // On level-up the parent's UITable or UIGrid is repositioned, as in Init.
                UITable table = transform.parent.GetComponent<UITable>();
                if (table == null)
                {
                    transform.parent.GetComponent<UIGrid>().Reposition();
                }
                else
                {
                    table.Reposition();
                }

                EventNotificationCenter.GetInstance().RemoveListener<int, int>("player_level_up", OnLevelUp);
                addLevelUpListener = false;
            }
        }

        /// <summary>
        /// Finds the "notify" sprite, or adds one, then looks up the exclamation and value widgets.
        /// All three start hidden, and the badge is drawn one depth above the icon.
        /// </summary>
        void InitNotify()
        {
            // Without an icon, Notify stays null, and NotifyCheck skips the badge part.
            if (iconSpr == null)
            {
                return;
            }
            var notifyCtrl = mBehavior.GetCtrl(notifyName);
            if (notifyCtrl == null)
            {
                Notify = NGUITools.AddChild<UISprite>(gameObject);
            }
            else
            {
                Notify = notifyCtrl.GetComponent<UISprite>();
                if (Notify == null)
                {
                    Notify = notifyCtrl.gameObject.AddComponent<UISprite>();
                }
            }
            NotifyExcl = mBehavior.GetSprite(notifyExclName);
            NotifyValue = mBehavior.GetLabel(notifyValueName);

            Notify.gameObject.SetActive(false);
            NotifyExcl.gameObject.SetActive(false);
            NotifyValue.gameObject.SetActive(false);

            Notify.depth = iconSpr.depth + 1;
            Notify.MakePixelPerfect();
            // A zero PosShift means the badge goes to the icon's top-right corner.
            if (mNavData.PosShift.Equals(Vector2.zero))
            {
                ToTopRight();
            }
            else
            {
                Notify.transform.localPosition = mNavData.PosShift;
            }
            

            NotifyCheck();
        }

        public void SetClickDelegate(SystemDelegate.VoidDelegate clickDelegate)
        {
            mClickDelegate = clickDelegate;
        }

        /// <summary>
        /// A custom delegate replaces the default action completely. The default closes the
        /// building tools and calls a static method by path and name only when both are set.
        /// </summary>
        public void OnClickBtn()
        {
            if (mClickDelegate != null)
            {
                mClickDelegate();
                return;
            }
            if (BuildingToolsController.Instance != null)
            {
                BuildingToolsController.Instance.Close();
            }
            if (!string.IsNullOrEmpty(mNavData.path) && !string.IsNullOrEmpty(mNavData.method))
            {
                RefEnv.Instance.CallStatic(mNavData.path, mNavData.method);
            }
        }

        void ToTopRight()
        {
            Vector2 iconSize = new Vector2(iconSpr.width, iconSpr.height);
            Vector2 noticeSize = new Vector2(Notify.width, Notify.height);
            // Half the size difference on each axis: an 80×80 icon and a 20×20 badge give (30,
            // 30).
            Notify.transform.localPosition = new Vector3((iconSize.x-noticeSize.x)/2, (iconSize.y-noticeSize.y)/2);
        }

        public void SetNotifyEvent(SystemDelegate.VoidIntDelegate handler)
        {
            NotifyEvent = handler;
            NotifyCheck();
        }

        /// <summary>
        /// Anim type: a non-zero result plays the animation, and the method returns before the
        /// badge. AnimAndNum: it animates and then shows the badge. The badge shows only for a
        /// result above zero, so a negative result plays the animation but hides the badge.
        /// </summary>
        public void NotifyCheck()
        {
            if (NotifyEvent != null)
            {
                var result = NotifyEvent();

                if (opBtnType == OpBtnType.Anim)
                {
                    NotifyCheckAnim(!(result == 0));
                    return;
                }

                if (opBtnType == OpBtnType.AnimAndNum)
                {
                    NotifyCheckAnim(!(result == 0));
                }

                if (Notify == null)
                {
                    return;
                }
                
                Notify.gameObject.SetActive(result > 0);
                if (Notify.gameObject.activeSelf)
                {
                    if (opBtnType == OpBtnType.Number || opBtnType == OpBtnType.AnimAndNum)
                    {
                        NotifyValue.gameObject.SetActive(true);
                        NotifyValue.text = result.ToString();
                    }
                    else
                    {
                        NotifyExcl.gameObject.SetActive(true);
                        NotifyExcl.gameObject.SetActive(true);
                    }
                }
                else
                {
                    Notify.gameObject.SetActive(false);
                }
            }
        }

        public bool IsNotifyActive()
        {
            return Notify.gameObject.activeSelf;
        }

        /// <summary>
        /// An animation already playing is left alone so the loop is not restarted. Stopping resets
        /// the anchor position and the icon's scale and rotation, so the icon returns to its rest
        /// pose.
        /// </summary>
        private void NotifyCheckAnim(bool play)
        {
            if (play)
            {
                if (notifyAnim.isPlaying)
                {
                    return;
                }
                
                notifyAnim.Stop();
                notifyAnim.Play(@"OpBtnAnim");
            }
            else
            {

                notifyAnim.Stop();
                iconAnchor.transform.localPosition = Vector3.zero;
                iconSpr.transform.localScale = Vector3.one;
                iconSpr.transform.localEulerAngles = Vector3.zero;
            }
        }

        /// <summary>
        /// Always removes the notify listener, and removes the level-up listener only if it is
        /// still subscribed.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            EventNotificationCenter.GetInstance().RemoveListener(NotifyManager.NotifyEventName(mNavData.id), NotifyCheck);
            if (addLevelUpListener)
            {
                EventNotificationCenter.GetInstance().RemoveListener<int, int>("player_level_up", OnLevelUp);
            }
        }
    }
}
