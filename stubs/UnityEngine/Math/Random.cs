// Stand-in for UnityEngine.Random: a seedable pseudo-random source (int Range excludes max, float Range includes it).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's inclusive float Range and value, these scale NextDouble's [0,1); seeded
    /// sequences also differ.
    /// </summary>
    public sealed class Random
    {
        static System.Random rng = new System.Random();

        Random() { }

        public static void InitState(int seed) { rng = new System.Random(seed); }

        public static int Range(int min, int max) { return min >= max ? min : rng.Next(min, max); }

        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }

        public static float value { get { return (float)rng.NextDouble(); } }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = rng.NextDouble() * 2 * Math.PI, radius = Math.Sqrt(rng.NextDouble());
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }
    }
}
