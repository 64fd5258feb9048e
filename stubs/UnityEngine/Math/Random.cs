// Stand-in of the Unity engine (UnityEngine.Random): the members the game's scripts use, with Unity's math.
namespace UnityEngine
{
    public sealed class Random
    {
        static int s_Seed = System.Environment.TickCount;
        static System.Random s_Random = new System.Random(s_Seed);

        /// <summary>Setting the seed restarts the sequence, so the same seed gives the same numbers.</summary>
        public static int seed
        {
            get { return s_Seed; }
            set { s_Seed = value; s_Random = new System.Random(value); }
        }

        /// <summary>A number from 0 to 1, both included.</summary>
        public static float value
        {
            get { return s_Random.Next(0, 0x00800000) * (1f / 8388607f); }
        }

        /// <summary>min included, max included.</summary>
        public static float Range(float min, float max)
        {
            float t = value;
            return min * t + (1f - t) * max;
        }

        /// <summary>min included, max excluded; min when they are equal (from max excluded to min included
        /// when max is below min).</summary>
        public static int Range(int min, int max)
        {
            if (min < max)
                return s_Random.Next(min, max);
            if (min > max)
                return (int)(min - s_Random.NextInt64(0, (long)min - max));
            return min;
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float angle = Range(0f, 2f * Mathf.PI);
                float r = Mathf.Sqrt(1f - z * z);
                return new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z);
            }
        }

        public static Vector3 insideUnitSphere
        {
            get { return onUnitSphere * Mathf.Pow(value, 1f / 3f); }
        }
    }
}
