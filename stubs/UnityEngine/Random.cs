// Stand-in for UnityEngine's Random static number generator (headless engine replacement).
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }

        // Like Unity: a float in [0, 1], both ends inclusive (23-bit resolution).
        public static float value { get { return rng.Next(0, 0x800000) * (1f / 0x7FFFFF); } }

        // Like Unity: min inclusive, max exclusive; min == max returns min; min > max gives (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive) return minInclusive + (int)(NextUInt() % (uint)(maxExclusive - minInclusive));
            if (minInclusive > maxExclusive) return minInclusive - (int)(NextUInt() % (uint)(minInclusive - maxExclusive));
            return minInclusive;
        }

        // Like Unity: both ends inclusive.
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = value;
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        private static uint NextUInt() { return (uint)rng.NextInt64(0, 0x100000000L); }
    }
}
