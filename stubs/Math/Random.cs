// Stand-in of the Unity engine's UnityEngine.Random (the shared random number generator).
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random rng = new System.Random();

        // Seeds the generator, so a run can be repeated.
        public static void InitState(int seed) => rng = new System.Random(seed);

        // A float in [min, max], both ends included; min > max is allowed.
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = (float)(rng.Next() / (double)(int.MaxValue - 1));
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        // An int from min (included) towards max (excluded); min when they are equal; min > max is allowed.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
                return (int)(minInclusive + rng.NextInt64((long)maxExclusive - minInclusive));
            if (minInclusive > maxExclusive)
                return (int)(minInclusive - rng.NextInt64((long)minInclusive - maxExclusive));
            return minInclusive;
        }

        // A point uniformly distributed in the disc of radius 1.
        public static Vector2 insideUnitCircle
        {
            get
            {
                double r = System.Math.Sqrt(rng.NextDouble());
                double theta = rng.NextDouble() * 2.0 * System.Math.PI;
                return new Vector2((float)(r * System.Math.Cos(theta)), (float)(r * System.Math.Sin(theta)));
            }
        }
    }
}
