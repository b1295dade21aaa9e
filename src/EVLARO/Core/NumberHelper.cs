using System;

namespace EVLARO.Core
{
    /// <summary>
    /// Float to int conversions, also usable as extension methods.
    /// </summary>
    public static class NumberHelper
    {
        /// <summary>
        /// Rounds to the nearest integer (halves to even), as Convert.ToInt32 does.
        /// </summary>
        public static int ToInt32(this float value)
        {
            return Convert.ToInt32(value);
        }

        /// <summary>
        /// The smallest integer not below the value, for example 2.1 gives 3.
        /// </summary>
        public static int Ceil(this float value)
        {
            return (int)Math.Ceiling(value);
        }
    }
}
