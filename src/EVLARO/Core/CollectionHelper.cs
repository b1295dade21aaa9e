using System;
using System.Collections.Generic;

namespace EVLARO.Core
{
    /// <summary>
    /// Lookups on arrays and lists; a null collection counts as empty.
    /// </summary>
    public static class CollectionHelper
    {
        /// <summary>
        /// Index of the first item equal to value, or -1. Enum and integer values compare by
        /// number, so an int[] can be searched for an enum member.
        /// </summary>
        public static int IndexOf<T>(IList<T> list, object value)
        {
            if (list == null)
            {
                return -1;
            }
            for (int i = 0; i < list.Count; i++)
            {
                if (sameValue(list[i], value))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Index of the first item that matches, or -1.
        /// </summary>
        public static int IndexOf<T>(IList<T> list, Predicate<T> match)
        {
            if (list == null)
            {
                return -1;
            }
            for (int i = 0; i < list.Count; i++)
            {
                if (match(list[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// The first item that matches, or default.
        /// </summary>
        public static T Find<T>(this IList<T> list, Predicate<T> match)
        {
            int index = IndexOf(list, match);
            return index < 0 ? default : list[index];
        }

        /// <summary>
        /// An item picked uniformly with UnityEngine.Random; the list must not be empty.
        /// </summary>
        public static T Random<T>(this IList<T> list)
        {
            return list[UnityEngine.Random.Range(0, list.Count)];
        }

        /// <summary>
        /// A new array with the same items; null stays null.
        /// </summary>
        public static T[] Copy<T>(T[] array)
        {
            return array == null ? null : (T[])array.Clone();
        }

        private static bool sameValue(object item, object value)
        {
            if (Equals(item, value))
            {
                return true;
            }
            if (isWholeNumber(item) && isWholeNumber(value))
            {
                return Convert.ToInt64(item) == Convert.ToInt64(value);
            }
            return false;
        }

        private static bool isWholeNumber(object o)
        {
            return o is Enum || o is int || o is long || o is short || o is byte || o is sbyte || o is ushort || o is uint;
        }
    }
}
