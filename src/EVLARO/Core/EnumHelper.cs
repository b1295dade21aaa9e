using System;

namespace EVLARO.Core
{
    public static class EnumHelper
    {
        /// <summary>
        /// True when the enum T has a member with this number.
        /// </summary>
        public static bool ContainsValue<T>(int value)
        {
            foreach (object member in Enum.GetValues(typeof(T)))
            {
                if (Convert.ToInt64(member) == value)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
