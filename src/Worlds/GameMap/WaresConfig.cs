/*
 * Builds ware entries from a parsed CSV table. Each row fills seven fields from columns 0 to 6,
 * and Buffs is read as a string array by Parse_strings. ToArray and ToDict skip the first four
 * rows, and ToDict keys by WareId.
 */
using System;
using System.Collections.Generic;
using EVLARO.Core;
using UnityEngine;

namespace Worlds.GameMap
{
    [Serializable]
    public class WaresConfig
    {
        public int WareId;
        public string Name;
        public string Icon;
        public string ContentText;
        public string Desc;
        public string[] Buffs;
        public string UnLock;

        public WaresConfig(string[,] table, int lineIndex)
        {
            WareId = ScriptTextHelper.Parse_int(table[lineIndex, 0]);
            Name = ScriptTextHelper.Parse_string(table[lineIndex, 1]);
            Icon = ScriptTextHelper.Parse_string(table[lineIndex, 2]);
            ContentText = ScriptTextHelper.Parse_string(table[lineIndex, 3]);
            Desc = ScriptTextHelper.Parse_string(table[lineIndex, 4]);
            Buffs = ScriptTextHelper.Parse_strings(table[lineIndex, 5]);
            UnLock = ScriptTextHelper.Parse_string(table[lineIndex, 6]);
        }

        public static WaresConfig[] ToArray(string csvText)
        {
            var csv = CsvHelper.Parse2(csvText);
            // For example, 9 rows give 5 configs from rows 4 to 8. Fewer than four rows throws
            // OverflowException at allocation.
            int len = csv.GetLength(0) - 4;
            var arr = new WaresConfig[len];
            for (int i = 0; i < arr.Length; i++)
            {
                arr[i] = new WaresConfig(csv, i + 4);
            }

            return arr;
        }

        public static Dictionary<int, WaresConfig> ToDict(string csvText)
        {
            var csv = CsvHelper.Parse2(csvText);
            int len = csv.GetLength(0);
            var dict = new Dictionary<int, WaresConfig>();
            for (int i = 4; i < len; i++)
            {
                var cfg = new WaresConfig(csv, i);
                // A repeated WareId makes Dictionary.Add throw ArgumentException.
                dict.Add(cfg.WareId, cfg);
            }

            return dict;
        }
    }
}
