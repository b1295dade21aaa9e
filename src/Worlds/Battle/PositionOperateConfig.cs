/*
 * Parses position-operation settings from comma-separated text, one line per operation. The
 * columns are ID, color string, cursor ID and the name of the in-area effect object.
 */
using System.Collections.Generic;

namespace Worlds.Battle
{
	[System.Serializable]
	public class PositionOperateConfig
	{
		public PositionOperateId ID;
		public string Color;
		public int CursorID;
		public string InArea;

		public PositionOperateConfig(string text)
		{
			text = text.Trim();
			string[] args = text.Split(',');

			// An empty ID or cursor field keeps the default of 0. A line with fewer than four
			// fields throws when indexed.
			if (!string.IsNullOrEmpty(args[0]))
				ID = (PositionOperateId)int.Parse(args[0]);
			Color = args[1];
			if (!string.IsNullOrEmpty(args[2]))
				CursorID = int.Parse(args[2]);
			InArea = args[3];
		}

		public static PositionOperateConfig[] ToArray(string csvText)
		{
			csvText = csvText.Trim();
			string[] lines = csvText.Split('\n');
			// Trimming first stops a trailing newline from adding an empty line. The first four
			// lines are headers, so 7 lines give 3 configs.
			PositionOperateConfig[] configs = new PositionOperateConfig[lines.Length - 4];
			for (int i = 0; i < configs.Length; i++)
			{
				configs[i] = new PositionOperateConfig(lines[i + 4]);
			}

			return configs;
		}

		public static Dictionary<PositionOperateId, PositionOperateConfig> ToDict(string csvText)
		{
			csvText = csvText.Trim();
			string[] lines = csvText.Split('\n');
			Dictionary<PositionOperateId, PositionOperateConfig> dict = new Dictionary<PositionOperateId, PositionOperateConfig>();
			for (int i = 4; i < lines.Length; i++)
			{
				PositionOperateConfig config = new PositionOperateConfig(lines[i]);
				// A repeated ID throws.
				dict.Add(config.ID, config);
			}

			return dict;
		}
	}
}
