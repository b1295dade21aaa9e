/*
 * Turns CSV text into cart records, one per row. The constructor reads one row as eight
 * comma-separated cells by position. ToArray and ToDict skip the first four lines and build one
 * record from each line after them. ToDict keys the records by CartLevel.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Worlds.GameMap {
    [System.Serializable]
    public class CartConfig
    {
        public int CartLevel;
        public string Name;
        public string Detail;
        public string Icon;
        public int Goods;
        public int GuardCount;
        public int GuardType;
        public int Cost;
        public CartConfig(string text)
        {
            // Trimming removes the '\r' that is left when text with Windows line endings is split
            // on '\n'.
            text = text.Trim();
            string[] strArray = text.Split(',');
            // An empty numeric cell leaves its field at zero. A row with fewer than eight cells
            // throws when it is indexed.
            if (!string.IsNullOrEmpty(strArray[0]))
                CartLevel = int.Parse(strArray[0]);
            Name = strArray[1];
            Detail = strArray[2];
            Icon = strArray[3];
            if (!string.IsNullOrEmpty(strArray[4]))
                Goods = int.Parse(strArray[4]);
            if (!string.IsNullOrEmpty(strArray[5]))
                GuardCount = int.Parse(strArray[5]);
            if (!string.IsNullOrEmpty(strArray[6]))
                GuardType = int.Parse(strArray[6]);
            if (!string.IsNullOrEmpty(strArray[7]))
                Cost = int.Parse(strArray[7]);
        }

        public static CartConfig[] ToArray(string csvText)
        {
            csvText = csvText.Trim();
            string[] lines = csvText.Split('\n');
            CartConfig[] result = new CartConfig[lines.Length - 4];
            for (int i = 0; i < result.Length; i++)
                result[i] = new CartConfig(lines[i + 4]);
            return result;
        }

        public static Dictionary<int, CartConfig> ToDict(string csvText)
        {
            csvText = csvText.Trim();
            var lines = csvText.Split('\n');
            var result = new Dictionary<int, CartConfig>();
            for (int i = 4; i < lines.Length; i++)
            {
                var entry = new CartConfig(lines[i]);
                // Add throws if a CartLevel appears twice.
                result.Add(entry.CartLevel, entry);
            }
            return result;
        }
    }
}
