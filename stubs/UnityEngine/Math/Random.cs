// Stand-in for UnityEngine.Random: one shared, seedable generator (int Range excludes max, float Range and value include it).
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_Generator = new System.Random();

        /// <summary>Restarts the shared sequence from a seed, so runs can be repeated.</summary>
        public static void InitState(int seed) { s_Generator = new System.Random(seed); }

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value => s_Generator.Next(0, (1 << 24) + 1) / (float)(1 << 24);

        /// <summary>A float in [minInclusive, maxInclusive]; the bounds may come in either order.</summary>
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (maxInclusive - minInclusive) * value;

        /// <summary>
        /// An int in [minInclusive, maxExclusive); minInclusive when the two are equal.
        /// With min above max the span is walked downwards: a value in (maxExclusive, minInclusive].
        /// </summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive > minInclusive)
                return (int)(minInclusive + s_Generator.NextInt64((long)maxExclusive - minInclusive));
            if (maxExclusive < minInclusive)
                return (int)(minInclusive - s_Generator.NextInt64((long)minInclusive - maxExclusive));
            return minInclusive;
        }

        /// <summary>A random direction of length 1, evenly spread over the sphere.</summary>
        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float angle = Range(0f, 2f * Mathf.PI);
                float r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
                return new Vector3(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle), z);
            }
        }
    }
}
