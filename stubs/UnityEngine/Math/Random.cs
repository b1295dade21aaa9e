// Stand-in for Unity: UnityEngine.Random (one shared generator, as Unity's static one).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Draws all values from one shared System.Random that InitState reseeds.
    /// </summary>
    public static class Random
    {
        private static System.Random _rng = new System.Random();

        /// <summary>
        /// A seed repeats this stub's sequence, not the values Unity gives for that seed.
        /// </summary>
        public static void InitState(int seed) { _rng = new System.Random(seed); }

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value => _rng.Next(0, 0x1000001) / (float)0x1000000;

        /// <summary>An int in [minInclusive, maxExclusive); minInclusive when the range is empty.</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (minInclusive < maxExclusive) return _rng.Next(minInclusive, maxExclusive);
            return maxExclusive + 1 + _rng.Next(0, minInclusive - maxExclusive);
        }

        /// <summary>A float in [minInclusive, maxInclusive].</summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = _rng.NextDouble() * Math.PI * 2, r = Math.Sqrt(_rng.NextDouble());
                return new Vector2((float)(Math.Cos(angle) * r), (float)(Math.Sin(angle) * r));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                double z = _rng.NextDouble() * 2 - 1, angle = _rng.NextDouble() * Math.PI * 2, r = Math.Sqrt(1 - z * z);
                return new Vector3((float)(Math.Cos(angle) * r), (float)(Math.Sin(angle) * r), (float)z);
            }
        }

        public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Pow(_rng.NextDouble(), 1.0 / 3.0);
    }
}
