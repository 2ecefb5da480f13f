// Stands in for UnityEngine.Time: the clock of the frame loop (Frames.Step).
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// This is fixed within a frame here. Unity's reads the real clock.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
