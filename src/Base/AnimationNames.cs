/*
 * Two static classes of animation-name strings; AirShipAniName repeats idle, click and finish from
 * BuildAnimationName.
 */
namespace Base
{
    public static class BuildAnimationName
    {
        public const string Idle = "idle";
        public const string Click = "click";
        public const string PreProduce = "pre_produce";
        public const string Produce = "produce";
        public const string Full = "full";
        public const string Finish = "finish";
        public const string Run = "run";
        public const string XiuXian = "xiuxian";
    }

    public static class AirShipAniName
    {
        public const string Idle = "idle";
        public const string Click = "click";
        /// <summary>
        /// FlyOut maps to produce, the same text as BuildAnimationName.Produce.
        /// </summary>
        public const string FlyOut = "produce";
        /// <summary>
        /// FlyIn's value flyin has no match in BuildAnimationName.
        /// </summary>
        public const string FlyIn = "flyin";
        public const string Finish = "finish";
    }
}
