using System;
using System.Collections.Generic;

namespace EVLARO.Core
{
    /// <summary>
    /// Pseudo-random distribution: the n-th try since the last success succeeds with chance
    /// C·n, with C chosen so that the long-run rate equals the nominal probability. Streaks of
    /// luck and bad luck are shorter than with independent rolls. One instance keeps one counter.
    /// </summary>
    public class PRDRandom
    {
        private static readonly Dictionary<float, double> _cValues = new Dictionary<float, double>();
        private int _tries;

        /// <summary>
        /// One try at the nominal probability (0..1); 0 or less never succeeds, 1 or more always
        /// does. tag only names the roll for debugging.
        /// </summary>
        public bool MathRandom(float probability, string tag = "")
        {
            if (probability <= 0f)
            {
                return false;
            }
            if (probability >= 1f)
            {
                _tries = 0;
                return true;
            }
            _tries++;
            bool success = UnityEngine.Random.Range(0f, 1f) < CValue(probability) * _tries;
            if (success)
            {
                _tries = 0;
            }
            return success;
        }

        /// <summary>
        /// The C that gives this long-run probability, found by bisection and cached.
        /// </summary>
        public static double CValue(float probability)
        {
            lock (_cValues)
            {
                if (_cValues.TryGetValue(probability, out double cached))
                {
                    return cached;
                }
            }
            double low = 0;
            double high = probability;
            double c = probability;
            for (int i = 0; i < 60; i++)
            {
                c = (low + high) / 2;
                if (probabilityOf(c) > probability)
                {
                    high = c;
                }
                else
                {
                    low = c;
                }
            }
            lock (_cValues)
            {
                _cValues[probability] = c;
            }
            return c;
        }

        /// <summary>
        /// Long-run success rate for a given C: one over the expected number of tries.
        /// </summary>
        private static double probabilityOf(double c)
        {
            double notYet = 1;
            double expectedTries = 0;
            int maxTries = (int)Math.Ceiling(1 / c);
            for (int n = 1; n <= maxTries; n++)
            {
                double chance = Math.Min(1, c * n);
                expectedTries += n * notYet * chance;
                notYet *= 1 - chance;
            }
            return 1 / expectedTries;
        }
    }
}
