using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace EVLARO.Core
{
    /// <summary>
    /// String conversions, also usable as extension methods ("12".ToInt32()). They follow
    /// ScriptTextHelper's cell rules: invariant culture, empty gives 0, enums by value or name.
    /// </summary>
    public static class StringHelper
    {
        public static int ToInt32(this string text)
        {
            return ScriptTextHelper.Parse_int(text);
        }

        public static float ToFloat(this string text)
        {
            return ScriptTextHelper.Parse_float(text);
        }

        public static float Parse_float(this string text)
        {
            return ScriptTextHelper.Parse_float(text);
        }

        public static T ToEnum<T>(this string text) where T : struct, Enum
        {
            return ScriptTextHelper.Parse_enum<T>(text);
        }

        /// <summary>
        /// "#RRGGBB" or "#RRGGBBAA" (the '#' is optional); an empty string gives white.
        /// </summary>
        public static Color ToColor(this string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return Color.white;
            }
            string hex = text.Trim().TrimStart('#');
            if (hex.Length != 6 && hex.Length != 8)
            {
                throw new FormatException("Not a colour: " + text);
            }
            uint value = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            if (hex.Length == 6)
            {
                value = (value << 8) | 0xFF;
            }
            return new Color32((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
        }

        /// <summary>
        /// The text's lines without line endings; blank lines are left out. No cell splitting and
        /// no quoting: the caller splits each line on commas.
        /// </summary>
        public static string[] ToCsvLines(string csvText)
        {
            List<string> lines = new List<string>();
            if (string.IsNullOrEmpty(csvText))
            {
                return lines.ToArray();
            }
            foreach (string line in csvText.Split('\n'))
            {
                string trimmed = line.TrimEnd('\r');
                if (trimmed.Trim().Length > 0)
                {
                    lines.Add(trimmed);
                }
            }
            return lines.ToArray();
        }
    }
}
