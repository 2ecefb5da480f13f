// Stand-in for the engine's enums and constant sets that the scripts name.
namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8,
        Android = 11, LinuxPlayer = 13, LinuxEditor = 16
    }

    /// <summary>
    /// The implicit numbers differ from Unity's, whose list has more languages and starts with
    /// Afrikaans, so a value cast to or from int does not match the engine's.
    /// </summary>
    public enum SystemLanguage
    {
        Arabic, Chinese, Dutch, English, French, German, Indonesian, Italian, Japanese, Korean, Portuguese,
        Russian, Spanish, Thai, Turkish, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum Space { World = 0, Self = 1 }

    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public enum AudioSourceCurveType { CustomRolloff = 0, SpatialBlend = 1, ReverbZoneMix = 2, Spread = 3 }

    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2 }

    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }

    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
    }

    // Values for Screen.sleepTimeout.
    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}
