// Stand-in for the Unity engine: Random, a xorshift128 generator with Unity's API shape and range rules.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static uint s_X;
        private static uint s_Y;
        private static uint s_Z;
        private static uint s_W;
        private static int s_Seed;

        static Random()
        {
            InitState(Environment.TickCount);
        }

        /// <summary>
        /// Unity also has Random.state, which saves and restores the generator in mid-sequence.
        /// This stub lacks it, so the only control is setting the seed, and InitState then restarts
        /// the sequence from that seed.
        /// </summary>
        public static int seed
        {
            get { return s_Seed; }
            set { InitState(value); }
        }

        public static void InitState(int seed)
        {
            s_Seed = seed;
            s_X = (uint)seed;
            s_Y = s_X * 1812433253u + 1u;
            s_Z = s_Y * 1812433253u + 1u;
            s_W = s_Z * 1812433253u + 1u;
        }

        private static uint Next()
        {
            uint t = s_X ^ (s_X << 11);
            s_X = s_Y;
            s_Y = s_Z;
            s_Z = s_W;
            s_W = s_W ^ (s_W >> 19) ^ t ^ (t >> 8);
            return s_W;
        }

        // Between 0 and 1, both inclusive.
        public static float value
        {
            get { return (Next() & 0x7FFFFFu) / 8388607f; }
        }

        // Both ends inclusive.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // min inclusive, max exclusive; min when they are equal.
        public static int Range(int min, int max)
        {
            if (min == max)
            {
                return min;
            }
            if (min < max)
            {
                return min + (int)(Next() % (uint)((long)max - min));
            }
            return max + 1 + (int)(Next() % (uint)((long)min - max));
        }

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

        public static Quaternion rotation
        {
            get
            {
                Vector3 axis = onUnitSphere;
                return Quaternion.AngleAxis(Range(0f, 360f), axis);
            }
        }
    }
}
