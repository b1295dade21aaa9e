/*
 * Parses comma-separated rows of battle-wide settings, each holding a key plus a float, a text and
 * an integer value. ToArray and ToDict trim the text, split it on newlines and skip four leading
 * rows. ToDict keys the entries by BattleGlobalConfigKeys, and BattleWorld keeps that dictionary
 * in a static field.
 */
using System.Collections.Generic;

namespace Worlds.Battle
{
    /// <summary>
    /// 战斗中的全局配置
    /// </summary>
    [System.Serializable]
    public class BattleGlobalConfig
    {
        public BattleGlobalConfigKeys Key;
        public float Single;
        public string Text;
        public int Int;

        public BattleGlobalConfig(string text)
        {
            // Trim removes the '\r' a CRLF row keeps after splitting on '\n'. The row needs at
            // least four columns, or indexing ss throws.
            text = text.Trim();
            string[] ss = text.Split(',');
            // Empty numeric columns leave Key, Single and Int at 0, while Text is assigned even
            // when empty.
            if (!string.IsNullOrEmpty(ss[0])) { this.Key = (BattleGlobalConfigKeys)int.Parse(ss[0]); }
            if (!string.IsNullOrEmpty(ss[1])) { this.Single = EVLARO.Core.ScriptTextHelper.Parse_float(ss[1]); }
            this.Text = ss[2];
            if (!string.IsNullOrEmpty(ss[3])) { this.Int = int.Parse(ss[3]); }
        }

        public static BattleGlobalConfig[] ToArray(string csvText)
        {
            csvText = csvText.Trim();
            string[] rows = csvText.Split('\n');
            // Skips four header rows: eight rows give four items built from rows 4 to 7.
            BattleGlobalConfig[] items = new BattleGlobalConfig[rows.Length-4];
            for (int i = 0; i < items.Length; i++)
                items[i] = new BattleGlobalConfig(rows[i + 4]);

            return items;
        }

        public static Dictionary<BattleGlobalConfigKeys, BattleGlobalConfig> ToDict(string csvText)
        {
            csvText = csvText.Trim();
            string[] rows = csvText.Split('\n');
            Dictionary<BattleGlobalConfigKeys, BattleGlobalConfig> items =
                new Dictionary<BattleGlobalConfigKeys, BattleGlobalConfig>();

            for (int i = 4; i < rows.Length; i++)
            {
                BattleGlobalConfig item = new BattleGlobalConfig(rows[i]);
                // Add throws ArgumentException on a repeated key, so each Key must appear in only
                // one row.
                items.Add(item.Key, item);
            }
            return items;
        }
    }
}
