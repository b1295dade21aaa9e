/*
 * Parses the global settings table. Each CSV row becomes a key, a float and a Vector2, and both
 * ToArray and ToDict read every row after the first four.
 */
using EVLARO.Core;
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.GameMap
{
    /// <summary>
    /// 全局设置
    /// </summary>
    [System.Serializable]
    public class GameMapGlobalConfig
    {

        public GameMapGlobalConfigKey Key;
        public float Val_F;
        public Vector2 Val_V2;

        /// <summary>
        /// A row like 3,1.5,2\4 gives Key 3, Val_F 1.5 and Val_V2 (2, 4). An empty field leaves its
        /// member at its default, but the row must still have at least three comma-separated
        /// fields.
        /// </summary>
        public GameMapGlobalConfig(string text)
        {

            // Trim also removes the carriage return that Split('\n') leaves on rows of a CRLF
            // file.
            text = text.Trim();
            string[] splits = text.Split(',');

            if (!string.IsNullOrEmpty(splits[0]))
            {
                Key = (GameMapGlobalConfigKey)int.Parse(splits[0]);
            }
            if (!string.IsNullOrEmpty(splits[1]))
            {
                Val_F = splits[1].Parse_float();
            }
            if (!string.IsNullOrEmpty(splits[2]))
            {
                string[] splits_v2 = splits[2].Split('\\');
                Val_V2 = new Vector2(splits_v2[0].Parse_float(), splits_v2[1].Parse_float());
            }
        }


        public static GameMapGlobalConfig[] ToArray(string csvText)
        {

            csvText = csvText.Trim();
            string[] splits = csvText.Split('\n');
            // The first four lines are header rows and are skipped, so a text of 6 lines gives 2
            // configs.
            GameMapGlobalConfig[] mCs = new GameMapGlobalConfig[splits.Length - 4];

            for (int i = 0; i < mCs.Length; i++)
            {
                mCs[i] = new GameMapGlobalConfig(splits[i + 4]);
            }

            return mCs;
        }


        public static Dictionary<GameMapGlobalConfigKey, GameMapGlobalConfig> ToDict(string csvText)
        {

            csvText = csvText.Trim();
            string[] splits = csvText.Split('\n');
            Dictionary<GameMapGlobalConfigKey, GameMapGlobalConfig> mCs = new Dictionary<GameMapGlobalConfigKey, GameMapGlobalConfig>();

            for (int i = 4; i < splits.Length; i++)
            {
                GameMapGlobalConfig mC = new GameMapGlobalConfig(splits[i]);
                // Add throws on a repeated key, so each key may appear only once in the table.
                mCs.Add(mC.Key, mC);
            }

            return mCs;
        }

    }
}
