using UnityEngine;

namespace EVLARO.Core
{
    public static class MathHelper
    {
        /// <summary>
        /// Moves t back and forth over 0..length. ping is true on the way out (value rising) and
        /// false on the way back; result is the value.
        /// </summary>
        public static (bool ping, float result) PingPong(float length, float t)
        {
            if (length <= 0f)
            {
                return (true, 0f);
            }
            float cycle = Mathf.Repeat(t, length * 2f);
            return cycle < length ? (true, cycle) : (false, length * 2f - cycle);
        }
    }
}
