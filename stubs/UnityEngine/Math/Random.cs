// Stand-in for UnityEngine.Random: the engine's static random numbers (int range excludes max, float range includes it).
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random rng = new System.Random();

        public static float value
        {
            get { lock (rng) return (float)rng.NextDouble(); }
        }

        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        public static int Range(int min, int max)
        {
            if (min == max) return min;
            lock (rng) return min < max ? rng.Next(min, max) : rng.Next(max + 1, min + 1);
        }
    }
}
