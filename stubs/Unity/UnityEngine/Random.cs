// Stand-in for the Unity engine: UnityEngine.Random, a seeded random number source.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_Random = new System.Random();

        public static void InitState(int seed)
        {
            s_Random = new System.Random(seed);
        }

        // A float in [0, 1], both ends included as in Unity.
        public static float value
        {
            get { return (float)(s_Random.Next(0, 16777217) / 16777216.0); }
        }

        // Both ends included.
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        // The upper end is excluded; Range(5, 5) gives 5 and a reversed range counts down, as in Unity.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive)
            {
                return minInclusive;
            }
            if (minInclusive < maxExclusive)
            {
                return s_Random.Next(minInclusive, maxExclusive);
            }
            return maxExclusive + 1 + s_Random.Next(0, minInclusive - maxExclusive);
        }
    }
}
