// Stand-in for UnityEngine's Random (engine, not rebuilt): one shared seeded generator.
using System;

namespace UnityEngine
{
    /// <summary>Random numbers, points and ranges.</summary>
    public static class Random
    {
        private static System.Random generator = new System.Random();

        /// <summary>Float in [0, 1], both ends included.</summary>
        public static float value => (float)(generator.Next(0, 0x1000001) / (double)0x1000000);

        /// <summary>Float between min and max, both included.</summary>
        public static float Range(float min, float max) { return min + (max - min) * value; }

        /// <summary>Int from min included to max excluded (min when they are equal).</summary>
        public static int Range(int min, int max)
        {
            return min == max ? min : min < max ? min + generator.Next(max - min) : min - generator.Next(min - max);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = generator.NextDouble() * 2.0 * Math.PI, radius = Math.Sqrt(generator.NextDouble());
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 p;
                do
                {
                    p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                }
                while (p.sqrMagnitude > 1f);
                return p;
            }
        }
    }
}
