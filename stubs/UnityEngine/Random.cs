// Stand-in for the Unity engine's Random: a seedable System.Random behind Unity's static API.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static int currentSeed = Environment.TickCount;
        static System.Random rng = new System.Random(currentSeed);

        public static int seed
        {
            get { return currentSeed; }
            // A seed gives System.Random's sequence, not Unity's, so seeded draws differ from the
            // ones Unity would give for the same seed.
            set { currentSeed = value; rng = new System.Random(value); }
        }

        // 0..1, both ends included.
        public static float value { get { return (float)(rng.Next() / (double)(int.MaxValue - 1)); } }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = rng.NextDouble() * 2.0 * Math.PI;
                double radius = Math.Sqrt(rng.NextDouble());
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }

        public static int Range(int min, int max)
        {
            return max > min ? rng.Next(min, max) : min;
        }

        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }
    }
}
