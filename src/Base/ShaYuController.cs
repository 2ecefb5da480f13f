/*
 * Moves a model along a HOTween path in an endless, linear 20-second loop, and turns it on each
 * tween update to face its direction of travel. A tap on the model pauses the tween, plays the
 * click animation and resumes the tween from the animation's completion callback.
 */
using UnityEngine;
using Holoville.HOTween.Path;
using Holoville.HOTween;
using Holoville.HOTween.Core;


namespace Base
{
    public partial class ShaYuController : LMonoBehaviour
    {
        private Holoville.HOTween.Path.HOPath path;
        private GameObject shayu;
        private MultiTouchItem touchItem;
        private AnimController animCtrl;
        private Tweener tweener;
        private Vector3 lastPosition;

        public ShaYuController(LSharpBehavior behavior) : base(behavior)
        {
            path = mBehavior.GetCtrl("Path").GetComponent<Holoville.HOTween.Path.HOPath>();
            shayu = mBehavior.GetCtrl("ShayuTrans");

            // MultiTouchItem is added at runtime so that taps on this object reach OnTap.
            touchItem = shayu.AddComponent<MultiTouchItem>();
            touchItem.OnTapEvent += OnTap;

            //Behaviour-->Gameobject-->Transform-->Component-->EntityController-->Component 查找获取子集中的animation组件
            animCtrl = new AnimController(mBehavior, shayu.GetComponentInChildren<Animation>());
            Init();
        }

        private void Init()
        {
            // Loops(-1) repeats without end. IsRelative decides whether the path points are
            // offsets from the start position.
            tweener = HOTween.To(shayu.transform, 20, new TweenParms()
                .Prop("position", this.path.MakePlugVector3Path(), this.path.IsRelative)
                .Loops(-1).OnUpdate(UpdateModelLookAt).Ease(EaseType.Linear));

        }

        // Stops swimming for the click animation, then swims on, as SceneAnimal does.
        private void OnTap(Gesture gesture)
        {
            tweener.Pause();
            // Resuming depends on AnimController invoking this callback; until it does, the model
            // stays where it paused.
            animCtrl.PlayClick(() => tweener.Play());
        }
        //更新当前Shayu视角位置   一直在摇头的周期动作
        private void UpdateModelLookAt()
        {
            // The look target position*2 - lastPosition equals the position plus the last step, so
            // the model faces where it is heading. Moving from (1,0,0) to (2,0,0), it looks at
            // (3,0,0). lastPosition starts at zero, so the first update faces twice the position.
            if (shayu == null) return;

            //更新当前向量的偏移量
            shayu.transform.LookAt(shayu.transform.position * 2 - lastPosition);
            this.lastPosition = shayu.transform.position;
        }
    }
}
