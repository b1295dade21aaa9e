/*
 * Parses comma-separated rows of the skill generator table. Each row has seven fields: event id,
 * event data, possibility, cd, end event, end event data and pipe-separated skill ids. Empty
 * numeric fields keep their defaults. ToArray and ToDict both skip the first four lines of the
 * text.
 */
using EVLARO.Core;
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Worlds.Battle
{
    public class SkillGeneratorConfig
    {

        public int EventID = 0;
        public string EventData = "";
        public float Possibility = 0;
        public float CD = 0;
        public int EndEvent = 0;
        public string EndEventData = "";
        public int[] Skill_ID;

        public SkillGeneratorConfig(string text)
        {
            // Trimming each row also strips a trailing carriage return left by CRLF line ends.
            text = text.Trim();
            // A row needs at least seven fields, otherwise indexing parts throws.
            string[] parts = text.Split(',');

            if (!string.IsNullOrEmpty(parts[0]))
            {
                EventID = int.Parse(parts[0]);
            }
            EventData = parts[1];
            if (!string.IsNullOrEmpty(parts[2]))
            {
                Possibility = ScriptTextHelper.Parse_float(parts[2]);
            }
            if (!string.IsNullOrEmpty(parts[3]))
            {
                CD = ScriptTextHelper.Parse_float(parts[3]);
            }
            if (!string.IsNullOrEmpty(parts[4]))
            {
                EndEvent = int.Parse(parts[4]);
            }
            EndEventData = parts[5];
            if (!string.IsNullOrEmpty(parts[6]))
            {
                // For example, "101|102" becomes [101, 102]. An empty field leaves Skill_ID null.
                string[] skill_IDs = parts[6].Split('|');
                Skill_ID = new int[skill_IDs.Length];
                for (int i = 0; i < skill_IDs.Length; i++)
                {
                    Skill_ID[i] = int.Parse(skill_IDs[i]);
                }
            }
        }

        public static SkillGeneratorConfig[] ToArray(string csvText)
        {
            csvText = csvText.Trim();
            string[] lines = csvText.Split('\n');
            // The text must have at least four lines, or the array size is negative and this
            // throws.
            SkillGeneratorConfig[] arr = new SkillGeneratorConfig[lines.Length - 4];
            for (int i = 0; i < arr.Length; i++)
            {
                arr[i] = new SkillGeneratorConfig(lines[i + 4]);
            }
            return arr;
        }

        public static Dictionary<int, SkillGeneratorConfig> ToDict(string csvText)
        {
            csvText = csvText.Trim();
            string[] lines = csvText.Split('\n');
            Dictionary<int, SkillGeneratorConfig> dict = new Dictionary<int, SkillGeneratorConfig>();
            for (int i = 4; i < lines.Length; i++)
            {
                var config = new SkillGeneratorConfig(lines[i]);
                // Add throws on a duplicate EventID, and rows with an empty id all share id 0.
                dict.Add(config.EventID, config);
            }
            return dict;
        }
    }
}
