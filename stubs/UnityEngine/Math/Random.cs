// Stand-in for Unity's UnityEngine.Random: a seedable pseudo-random generator (xorshift128).
using System;

namespace UnityEngine
{
    public static class Random
    {
        static uint s_X;
        static uint s_Y;
        static uint s_Z;
        static uint s_W;

        static Random()
        {
            InitState(Environment.TickCount ^ Guid.NewGuid().GetHashCode());
        }

        /// <summary>
        /// Restarts the sequence: the same seed gives the same numbers.
        /// </summary>
        public static void InitState(int seed)
        {
            unchecked
            {
                // Spread the seed over the four words with a linear congruential step.
                s_X = (uint)seed;
                s_Y = s_X * 1812433253u + 1u;
                s_Z = s_Y * 1812433253u + 1u;
                s_W = s_Z * 1812433253u + 1u;
                if ((s_X | s_Y | s_Z | s_W) == 0u)
                {
                    s_W = 1u;
                }
            }
        }

        static uint NextUInt()
        {
            unchecked
            {
                uint t = s_X ^ (s_X << 11);
                s_X = s_Y;
                s_Y = s_Z;
                s_Z = s_W;
                s_W = s_W ^ (s_W >> 19) ^ t ^ (t >> 8);
                return s_W;
            }
        }

        /// <summary>
        /// A number in 0..1, both ends included.
        /// </summary>
        public static float value
        {
            get { return (NextUInt() & 0x7FFFFFu) / 8388607f; }
        }

        /// <summary>
        /// A float in min..max, both ends included.
        /// </summary>
        public static float Range(float min, float max)
        {
            float t = value;
            return min + (max - min) * t;
        }

        /// <summary>
        /// An int in min..max-1 (max excluded); min when the two are equal. When max is below
        /// min the result lies in max+1..min.
        /// </summary>
        public static int Range(int min, int max)
        {
            if (min == max)
            {
                return min;
            }
            if (min < max)
            {
                uint span = (uint)((long)max - min);
                return (int)(min + NextUInt() % span);
            }
            uint backSpan = (uint)((long)min - max);
            return (int)(min - NextUInt() % backSpan);
        }

        /// <summary>
        /// A point inside or on the circle of radius 1, uniformly spread.
        /// </summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = value * Mathf.PI * 2f;
                float radius = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
            }
        }
    }
}
