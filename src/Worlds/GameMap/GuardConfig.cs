/*
 * Turns CSV text into guard records, one per row, in the same way as the cart table. The
 * constructor reads nine comma-separated cells by position. An empty numeric cell leaves its field
 * at zero. ToArray and ToDict skip the first four lines, and ToDict keys the records by GuardId.
 */
using System.Collections.Generic;
using UnityEngine;
using EVLARO.Core;
namespace Worlds.GameMap {
    [System.Serializable]
    public class GuardConfig
    {
        public int GuardId;
        public string Name;
        public string Detail;
        public string Icon;
        public Vector2 Power;
        public float AttackSpeed;
        public int AttackRange;
        public int Cost;
        public string CreateName;
        public GuardConfig(string text)
        {
            text = text.Trim();
            string[] strArray = text.Split(',');
            if (!string.IsNullOrEmpty(strArray[0]))
                GuardId = int.Parse(strArray[0]);
            Name = strArray[1];
            Detail = strArray[2];
            Icon = strArray[3];
            if (!string.IsNullOrEmpty(strArray[4]))
            {
                // The Power cell holds two numbers separated by a backslash, so "3\5" becomes (3,
                // 5). A non-empty cell without a backslash throws on pStr[1].
                string[] pStr = strArray[4].Split('\\');
                Power = new Vector2(ScriptTextHelper.Parse_float(pStr[0]), ScriptTextHelper.Parse_float(pStr[1]));
            }
            if (!string.IsNullOrEmpty(strArray[5]))
                AttackSpeed = ScriptTextHelper.Parse_float(strArray[5]);
            if (!string.IsNullOrEmpty(strArray[6]))
                AttackRange = int.Parse(strArray[6]);
            if (!string.IsNullOrEmpty(strArray[7]))
                Cost = int.Parse(strArray[7]);
            // CreateName comes from the ninth cell, so every row needs at least nine cells or the
            // constructor throws.
            CreateName = strArray[8];
        }

        public static GuardConfig[] ToArray(string csvText)
        {
            csvText = csvText.Trim();
            string[] lines = csvText.Split('\n');
            GuardConfig[] result = new GuardConfig[lines.Length - 4];
            for (int i = 0; i < result.Length; i++)
                result[i] = new GuardConfig(lines[i + 4]);
            return result;
        }

        public static Dictionary<int, GuardConfig> ToDict(string csvText)
        {
            csvText = csvText.Trim();
            var lines = csvText.Split('\n');
            var result = new Dictionary<int, GuardConfig>();
            for (int i = 4; i < lines.Length; i++)
            {
                var entry = new GuardConfig(lines[i]);
                // Add throws if a GuardId appears twice, which stops the whole load.
                result.Add(entry.GuardId, entry);
            }
            return result;
        }
    }
}
