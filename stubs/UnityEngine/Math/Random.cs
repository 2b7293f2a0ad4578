// Stand-in for UnityEngine.Random (Unity engine is not part of this project): random numbers from one
// System.Random seeded from the clock at start, as Unity seeds its generator.
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random s_Random = new System.Random(System.Environment.TickCount);
        const int Steps = 1 << 24;

        /// <summary>A float from 0 to 1, both ends included.</summary>
        public static float value
        {
            get
            {
                lock (s_Random) return s_Random.Next(Steps + 1) / (float)Steps;
            }
        }

        /// <summary>A float from min to max, both ends included.</summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        /// <summary>An int from min (included) to max (excluded); min when they are equal; when max is
        /// below min, from max (excluded) to min (included).</summary>
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            lock (s_Random)
            {
                if (min < max) return s_Random.Next(min, max);
                return (int)(max + 1 + (long)(s_Random.NextDouble() * ((long)min - max)));
            }
        }
    }
}
