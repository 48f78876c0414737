// Stand-in for UnityEngine.Random: Unity's seeded xorshift128 generator (int Range excludes max, float Range includes it).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the four xorshift128 words in static fields that InitState seeds. Unlike Unity, it has
    /// no Random.state, insideUnitSphere, onUnitSphere or other helpers, only value and the two
    /// Range overloads.
    /// </summary>
    public sealed class Random
    {
        private static uint s0;
        private static uint s1;
        private static uint s2;
        private static uint s3;
        private static int lastSeed;

        static Random()
        {
            InitState((int)DateTime.Now.Ticks);
        }

        public static int seed
        {
            get { return lastSeed; }
            set { InitState(value); }
        }

        public static void InitState(int seed)
        {
            lastSeed = seed;
            s0 = (uint)seed;
            s1 = s0 * 1812433253u + 1u;
            s2 = s1 * 1812433253u + 1u;
            s3 = s2 * 1812433253u + 1u;
        }

        private static uint Next()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1;
            s1 = s2;
            s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        // In [0, 1], both ends included.
        public static float value
        {
            get { return (Next() & 0x007FFFFFu) * (1f / 8388607f); }
        }

        public static float Range(float min, float max)
        {
            float t = value;
            return min + (max - min) * t;
        }

        // In [min, max); when max < min, in (max, min]; min when equal.
        public static int Range(int min, int max)
        {
            if (min < max)
            {
                uint dif = (uint)(max - min);
                return (int)(Next() % dif) + min;
            }
            if (min > max)
            {
                uint dif = (uint)(min - max);
                return min - (int)(Next() % dif);
            }
            return min;
        }
    }
}
