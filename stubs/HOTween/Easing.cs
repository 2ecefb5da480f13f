// Stands in for HOTween's EaseType, LoopType and PathType, with the ease curves.
using System;

namespace Holoville.HOTween
{
    // Linear, then In, Out and InOut of each curve, in this order (Easing relies on it).
    public enum EaseType
    {
        Linear,
        EaseInSine, EaseOutSine, EaseInOutSine,
        EaseInQuad, EaseOutQuad, EaseInOutQuad,
        EaseInCubic, EaseOutCubic, EaseInOutCubic,
        EaseInQuart, EaseOutQuart, EaseInOutQuart,
        EaseInQuint, EaseOutQuint, EaseInOutQuint,
        EaseInExpo, EaseOutExpo, EaseInOutExpo,
        EaseInCirc, EaseOutCirc, EaseInOutCirc,
        EaseInElastic, EaseOutElastic, EaseInOutElastic,
        EaseInBack, EaseOutBack, EaseInOutBack,
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
        // The way back uses the ease curve forwards, from the end values to the start values.
        YoyoInverse,
    }

    public enum PathType
    {
        Linear,
        Curved,
    }

    internal static class Easing
    {
        // Progress 0..1 to eased progress; period is the elastic swing as a part of the duration (0 for the default).
        internal static float Evaluate(EaseType type, float t, float period)
        {
            if (type == EaseType.Linear)
            {
                return t;
            }
            int curve = ((int)type - 1) / 3;
            switch (((int)type - 1) % 3)
            {
                case 0:
                    return In(curve, t, period);
                case 1:
                    return 1 - In(curve, 1 - t, period);
                default:
                    return t < 0.5f ? In(curve, 2 * t, period) / 2 : 1 - In(curve, 2 - 2 * t, period) / 2;
            }
        }

        static float In(int curve, float t, float period)
        {
            switch (curve)
            {
                case 0:
                    return 1 - (float)Math.Cos(t * Math.PI / 2);
                case 1:
                case 2:
                case 3:
                case 4:
                    return (float)Math.Pow(t, curve + 1);
                case 5:
                    return t <= 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
                case 6:
                    return 1 - (float)Math.Sqrt(Math.Max(0, 1 - t * t));
                case 7:
                    float p = period > 0 ? period : 0.3f;
                    return -(float)(Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1 - p / 4) * 2 * Math.PI / p));
                default:
                    const float s = 1.70158f;
                    return t * t * ((s + 1) * t - s);
            }
        }
    }
}
