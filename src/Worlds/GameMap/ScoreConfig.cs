/*
 * Builds score entries from CSV text. Each line is trimmed and split on commas into eleven fields.
 * Empty numeric fields stay 0, and ScoreID is cast from an integer. ToArray and ToDict skip the
 * first four lines, and ToDict keys by ScoreID, so a repeated ID throws.
 */
using System.Collections.Generic;
using System;
using EVLARO.Core;

namespace Worlds.GameMap
{
    [Serializable]
    public class ScoreConfig
    {
        public ScoreName ScoreID;
        public string Name;
        public string Detail;
        public string Icon;
        public string Summary;
        public string[] Rule;
        public int Settle;
        public int SaveType;
        public string SteamName;
        public string Summary2;
        public int WareId;

        public ScoreConfig(string text)
        {
            text = text.Trim();
            var arr = text.Split(',');
            if (!string.IsNullOrEmpty(arr[0]))
            {
                ScoreID = (ScoreName)int.Parse(arr[0]);
            }
            Name = arr[1];
            Detail = arr[2];
            Icon = arr[3];
            Summary = arr[4];
            if (!string.IsNullOrEmpty(arr[5]))
            {
                // Rules are separated by apostrophes. For example, "a'b'c" gives ["a", "b", "c"],
                // and an empty field leaves Rule null rather than empty.
                var strs = arr[5].Split('\'');
                Rule = new string[strs.Length];
                for (int i = 0; i < strs.Length; i++)
                {
                    Rule[i] = strs[i];
                }
            }
            if (!string.IsNullOrEmpty(arr[6]))
            {
                Settle = int.Parse(arr[6]);
            }
            if (!string.IsNullOrEmpty(arr[7]))
            {
                SaveType = int.Parse(arr[7]);
            }
            SteamName = arr[8];
            Summary2 = arr[9];
            if (!string.IsNullOrEmpty(arr[10]))
            {
                WareId = int.Parse(arr[10]);
            }
        }

        public static ScoreConfig[] ToArray(string csvText)
        {
            var csv = StringHelper.ToCsvLines(csvText);
            // A text of 10 lines yields 6 configs. With fewer than four lines, the allocation
            // throws.
            var arr = new ScoreConfig[csv.Length - 4];
            for (int i = 0; i < arr.Length; i++)
            {
                arr[i] = new ScoreConfig(csv[i + 4]);
            }

            return arr;
        }

        public static Dictionary<ScoreName, ScoreConfig> ToDict(string csvText)
        {
            var csv = StringHelper.ToCsvLines(csvText);
            var dict = new Dictionary<ScoreName, ScoreConfig>();
            for (int i = 4; i < csv.Length; i++)
            {
                var cfg = new ScoreConfig(csv[i]);
                dict.Add(cfg.ScoreID, cfg);
            }

            return dict;
        }
    }
}
