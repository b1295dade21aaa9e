/*
 * Parses the encyclopedia soldier table. Each data line is a comma-separated record, and ToArray
 * and ToDict turn the whole text into configs, skipping its first four lines.
 */
using System.Collections.Generic;

namespace Worlds.GameMap
{
    [System.Serializable]
    public class EncyclopediaSoldierConfig
    {
        public string SoldierType;
        public string Name;
        public string GirdIcon;
        public string SummaryIcon;
        public string SummaryText;
        public string Remark;
        public string[] Appraisal;

        /// <summary>
        /// Fields are taken by position, so each line needs at least seven comma-separated columns.
        /// Column 6 holds appraisals separated by single quotes: "a'b" becomes two entries, and an
        /// empty column leaves Appraisal null.
        /// </summary>
        public EncyclopediaSoldierConfig(string text)
        {
            // Trimming the line removes a trailing carriage return left over from splitting the
            // table on '\n'.
            text = text.Trim();
            string[] spl = text.Split(',');
            SoldierType = spl[0];
            Name = spl[1];
            GirdIcon = spl[2];
            SummaryIcon = spl[3];
            SummaryText = spl[4];
            Remark = spl[5];
            if (!string.IsNullOrEmpty(spl[6]))
            {
                var appraisals = spl[6].Split('\'');
                Appraisal = new string[appraisals.Length];
                for (int i = 0; i < appraisals.Length; i++)
                {
                    Appraisal[i] = appraisals[i];
                }
            }
        }

        public static EncyclopediaSoldierConfig[] ToArray(string csvText)
        {
            // Trimming the whole text first drops a trailing newline, so no empty last record is
            // made; a table of 10 lines yields 6 configs.
            csvText = csvText.Trim();
            string[] split = csvText.Split('\n');
            var confs = new EncyclopediaSoldierConfig[split.Length - 4];
            for (int i = 0; i < confs.Length; i++)
            {
                confs[i] = new EncyclopediaSoldierConfig(split[i + 4]);
            }
            return confs;
        }

        /// <summary>
        /// Parses the same way as ToArray but keys each config by SoldierType; Dictionary.Add
        /// throws if a SoldierType repeats.
        /// </summary>
        public static Dictionary<string, EncyclopediaSoldierConfig> ToDict(string csvText)
        {
            csvText = csvText.Trim();
            string[] split = csvText.Split('\n');
            var dict = new Dictionary<string, EncyclopediaSoldierConfig>();
            for (int i = 4; i < split.Length; i++)
            {
                var conf = new EncyclopediaSoldierConfig(split[i]);
                dict.Add(conf.SoldierType, conf);
            }
            return dict;
        }
    }
}
