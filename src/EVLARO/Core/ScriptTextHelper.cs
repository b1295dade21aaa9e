using System;
using System.Globalization;
using UnityEngine;

namespace EVLARO.Core
{
    /// <summary>
    /// Reads one table cell. Numbers use the invariant culture; an empty cell gives the type's
    /// default (0, false, "", Vector2.zero) and a list cell that is empty gives null. Lists use an
    /// apostrophe between items ("1'2'3"); a Vector2 is "x\y" with a backslash; enums are written
    /// as their integer value (a member name is also accepted).
    /// </summary>
    public static class ScriptTextHelper
    {
        public const char ListSeparator = '\'';
        public const char VectorSeparator = '\\';

        public static float Parse_float(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return 0f;
            }
            return float.Parse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public static int Parse_int(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return 0;
            }
            return int.Parse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The cell trimmed; null gives "".
        /// </summary>
        public static string Parse_string(string text)
        {
            return text == null ? string.Empty : text.Trim();
        }

        /// <summary>
        /// "1" or "true" (any case) is true; "0", "false" and an empty cell are false.
        /// </summary>
        public static bool Parse_bool(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }
            text = text.Trim();
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int number))
            {
                return number != 0;
            }
            return bool.Parse(text);
        }

        /// <summary>
        /// "x\y", for example "1.5\2" gives (1.5, 2).
        /// </summary>
        public static Vector2 Parse_Vector2(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return Vector2.zero;
            }
            string[] parts = text.Trim().Split(VectorSeparator);
            return new Vector2(Parse_float(parts[0]), Parse_float(parts[1]));
        }

        /// <summary>
        /// Vectors joined by apostrophes, for example "1\5'2\3".
        /// </summary>
        public static Vector2[] Parse_Vector2s(string text)
        {
            string[] items = split(text);
            if (items == null)
            {
                return null;
            }
            Vector2[] result = new Vector2[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                result[i] = Parse_Vector2(items[i]);
            }
            return result;
        }

        public static string[] Parse_strings(string text)
        {
            string[] items = split(text);
            if (items == null)
            {
                return null;
            }
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = items[i].Trim();
            }
            return items;
        }

        public static int[] Parse_ints(string text)
        {
            string[] items = split(text);
            if (items == null)
            {
                return null;
            }
            int[] result = new int[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                result[i] = Parse_int(items[i]);
            }
            return result;
        }

        public static float[] Parse_floats(string text)
        {
            string[] items = split(text);
            if (items == null)
            {
                return null;
            }
            float[] result = new float[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                result[i] = Parse_float(items[i]);
            }
            return result;
        }

        /// <summary>
        /// The integer value of a member ("3") or its name ("Attacker").
        /// </summary>
        public static T Parse_enum<T>(string text) where T : struct, Enum
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return default;
            }
            text = text.Trim();
            if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long number))
            {
                return (T)Enum.ToObject(typeof(T), number);
            }
            return Enum.Parse<T>(text, true);
        }

        public static T[] Parse_enums<T>(string text) where T : struct, Enum
        {
            string[] items = split(text);
            if (items == null)
            {
                return null;
            }
            T[] result = new T[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                result[i] = Parse_enum<T>(items[i]);
            }
            return result;
        }

        private static string[] split(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            return text.Trim().Split(ListSeparator);
        }
    }
}
