/*
 * Loads dialogue lines from comma-separated text. ToArray and ToDict trim the text, split it on
 * newlines, skip the first four lines and build one entry per remaining line through the string
 * constructor. ToDict keys the entries by TalkId.
 */
using UnityEngine;
using EVLARO.Core;
using System;
using System.Collections.Generic;

namespace Worlds.Battle
{
    [Serializable]
    public class GlobalStoryModeTalkConfig
    {
        public int TalkId;// ID
        public int LanguageId;// 语言ID
        public string Text;//对话内容
        public float Time;//角色是否语音播放时长
        public string Point;//说话点
        public string AnimName;
        public string Summary;

        /// <summary>
        /// Needs at least seven comma-separated cells. Since commas split cells, the dialogue in
        /// Text cannot itself contain a comma. Empty TalkId, LanguageId or Time cells leave those
        /// fields at 0.
        /// </summary>
        public GlobalStoryModeTalkConfig(string text)
        {
            text = text.Trim();
            string[] arr = text.Split(new char[] { ',' });
            if (!String.IsNullOrEmpty(arr[0]))
            {
                TalkId = int.Parse(arr[0]);
            }
            if (!String.IsNullOrEmpty(arr[1]))
            {
                LanguageId = int.Parse(arr[1]);
            }
            Text = arr[2];
            if (!String.IsNullOrEmpty(arr[3]))
            {
                Time = ScriptTextHelper.Parse_float(arr[3]);
            }
            Point = arr[4];
            AnimName = arr[5];
            Summary = arr[6];
        }

        public static GlobalStoryModeTalkConfig[] ToArray(string csvText)
        {
            //要约定读取4行(不包含首行，只把前4行当做注释行)
            csvText = csvText.Trim();
            string[] rows = csvText.Split(new char[] { '\n' });
            GlobalStoryModeTalkConfig[] configs = new GlobalStoryModeTalkConfig[rows.Length - 4];
            for (int row = 0; row < configs.Length; row++)
            {
                configs[row] = new GlobalStoryModeTalkConfig(rows[row + 4]);
            }
            return configs;
        }

        public static Dictionary<int, GlobalStoryModeTalkConfig> ToDict(string csvText)
        {
            //要约定读取4行(不包含首行，只把前4行当做注释行)
            csvText = csvText.Trim();
            string[] rows = csvText.Split(new char[] { '\n' });
            var result = new Dictionary<int, GlobalStoryModeTalkConfig>();
            for (int row = 4; row < rows.Length; row++)
            {
                GlobalStoryModeTalkConfig config = new GlobalStoryModeTalkConfig(rows[row]);
                // A repeated TalkId makes Dictionary.Add throw, so each ID may appear on one line
                // only, even across different LanguageId values.
                result.Add(config.TalkId, config);
            }
            return result;
        }

    }
}
