// Stand-in for Unity's UnityEngine.Random (engine not rebuilt): random numbers from one seeded generator, fixed so
// that test runs repeat; InitState reseeds it (the start does at each run, as Unity does).
using System;

namespace UnityEngine
{
    public static partial class Random
    {
        public const int DefaultSeed = 12345;
        static System.Random s_Rng = new System.Random(DefaultSeed);

        public static void InitState(int seed) { s_Rng = new System.Random(seed); }

        // [0, 1], both ends included.
        public static float value => (float)(s_Rng.Next(0, 16777217) / 16777216.0);

        // Min and max both included.
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        // Max excluded; returns min when the range is empty.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive > minInclusive) return s_Rng.Next(minInclusive, maxExclusive);
            if (maxExclusive < minInclusive) return maxExclusive + 1 + s_Rng.Next(0, minInclusive - maxExclusive);
            return minInclusive;
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }
    }
}
