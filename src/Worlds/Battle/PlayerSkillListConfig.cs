/*
 * Builds player skill key bindings from CSV text. Each data row holds a skill name, an icon string
 * and a keyboard key, and ToDict indexes the rows by skill.
 */
using EVLARO.Core;
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle
{
	[System.Serializable]
	public class PlayerSkillListConfig
	{
		public SkillNames SKillName;
		public string Icon;
		public KeyCode Key;

		public PlayerSkillListConfig(string[,] table, int lineIndex)
		{
			SKillName = ScriptTextHelper.Parse_enum<SkillNames>(table[lineIndex, 0]);
			Icon = ScriptTextHelper.Parse_string(table[lineIndex, 1]);
			Key = ScriptTextHelper.Parse_enum<KeyCode>(table[lineIndex, 2]);
		}

		public static PlayerSkillListConfig[] ToArray(string csvText)
		{
			string[,] parseArray = CsvHelper.Parse2(csvText);
			// The first four parsed rows are skipped as headers, so a 6-row table yields 2
			// configs, taken from rows 4 and 5.
			int length = parseArray.GetLength(0) - 4;
			PlayerSkillListConfig[] configs = new PlayerSkillListConfig[length];

			for (int i = 0; i < length; i++)
			{
				configs[i] = new PlayerSkillListConfig(parseArray, 4 + i);
			}

			return configs;
		}

		public static Dictionary<SkillNames, PlayerSkillListConfig> ToDict(string csvText)
		{
			var arrays = ToArray(csvText);
			Dictionary<SkillNames, PlayerSkillListConfig> dict = new Dictionary<SkillNames, PlayerSkillListConfig>();
			foreach (var item in arrays)
			{
				// Dictionary.Add throws on a repeated skill name, so each skill may appear in only
				// one row.
				dict.Add(item.SKillName, item);
			}

			return dict;
		}
	}
}
