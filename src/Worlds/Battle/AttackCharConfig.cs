/*
 * Parses rows of comma-separated text into popup-text configs, where each row gives a message ID,
 * a show probability, a list of prefab entries separated by apostrophes, and a description.
 * ToArray and ToDict both trim the whole text, split it on newlines and skip the first four rows
 * before building one config per remaining row. ToDict keys the configs by message ID, which is
 * how AttackCharPartOutput looks them up.
 */
using System.Collections.Generic;

namespace Worlds.Battle
{
    /// <summary>
    /// 滚屏弹出字
    /// </summary>
    [System.Serializable]
    public class AttackCharConfig
    {
        /// <summary> 特色ID </summary>
        public BattleWorldMsgID EventID;
        /// <summary> 几率 </summary>
        public float Probability;
        /// <summary>
        /// Null when the third column is empty; otherwise holds one entry per apostrophe-separated
        /// piece, e.g. "a'b" gives ["a", "b"], and a trailing apostrophe adds an empty entry.
        /// </summary>
        public string[] Prefabs;
        public string Summer;

        public AttackCharConfig(string text)
        {
            // Trimming removes the '\r' that splitting CRLF text on '\n' leaves at the end of each
            // row. The row needs at least four comma-separated columns, or indexing into asset
            // throws IndexOutOfRangeException.
            text = text.Trim();
            //设置分割符合
            string[] asset = text.Split(',');
            //设置特色ID
            if (!string.IsNullOrEmpty(asset[0])) { this.EventID = (BattleWorldMsgID)int.Parse(asset[0]); }
            //设置几率
            if (!string.IsNullOrEmpty(asset[1])) { this.Probability = EVLARO.Core.ScriptTextHelper.Parse_float(asset[1]); }
            //设置预制特色
            if (!string.IsNullOrEmpty(asset[2]))
            {
                string[] prefabs = asset[2].Split('\'');
                //创建预制数组
                this.Prefabs = new string[prefabs.Length];
                //节点预制初始化
                for (int i = 0; i < prefabs.Length; i++)
                {   
                    this.Prefabs[i] = prefabs[i];
                }
            }
            //配置描述
            this.Summer = asset[3];
        }

        public static AttackCharConfig[] ToArray(string csvText)
        {
            csvText = csvText.Trim();
            string[] rows = csvText.Split('\n');
            // The first four rows are treated as headers: ten rows yield six configs built from
            // rows 4 to 9. Fewer than four rows makes the length negative and the allocation
            // throws.
            AttackCharConfig[] asset = new AttackCharConfig[rows.Length - 4];
            for (int i = 0; i < asset.Length; i++) asset[i] = new AttackCharConfig(rows[i + 4]);
            return asset;
        }

        public static Dictionary<BattleWorldMsgID, AttackCharConfig> ToDict(string csvText)
        {
            csvText = csvText.Trim();
            string[] rows = csvText.Split('\n');
            Dictionary<BattleWorldMsgID, AttackCharConfig> asset = new Dictionary<BattleWorldMsgID, AttackCharConfig>();
            for (int i = 4; i < rows.Length; i++)
            {
                AttackCharConfig cfg = new AttackCharConfig(rows[i]);
                // Dictionary.Add throws ArgumentException when two rows share an EventID. An empty
                // first column leaves EventID at its default of 0, so such rows collide too.
                asset.Add(cfg.EventID, cfg);
            }

            return asset;
        }
    }
}
