// Stand-in for the Unity engine's random numbers (UnityEngine.Random), seedable by the host.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random rng = new System.Random(0);

        /// <summary>
        /// System.Random gives other numbers than Unity's generator for the same seed.
        /// </summary>
        public static void InitState(int seed) { rng = new System.Random(seed); }

        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (float)rng.NextDouble() * (maxInclusive - minInclusive);

        // Max exclusive; a reversed range counts down from min, as Unity's int Range.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (maxExclusive > minInclusive) return minInclusive + (int)(rng.NextDouble() * ((long)maxExclusive - minInclusive));
            return minInclusive - (int)(rng.NextDouble() * ((long)minInclusive - maxExclusive));
        }

        public static float value => (float)rng.NextDouble();

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = rng.NextDouble() * Math.PI * 2.0;
                double radius = Math.Sqrt(rng.NextDouble());
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                double z = rng.NextDouble() * 2.0 - 1.0;
                double angle = rng.NextDouble() * Math.PI * 2.0;
                double r = Math.Sqrt(1.0 - z * z);
                return new Vector3((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)), (float)z);
            }
        }

        public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Pow(rng.NextDouble(), 1.0 / 3.0);
    }
}
