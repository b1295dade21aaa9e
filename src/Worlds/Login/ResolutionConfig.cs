/*
 * Parses resolution rows of comma-separated width and height from CSV text into ResolutionConfig
 * objects, skipping the first four lines as headers. An empty cell leaves its value at 0. ToArray
 * keeps the rows in order. ToDict keys each entry by Width, so two resolutions with the same width
 * cannot both be added, because Dictionary.Add throws on the second one.
 */
using EVLARO.Core;
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Worlds.Login
{
    [Serializable]
    public class ResolutionConfig
    {
        public int Width;
        public int Height;


        /// <summary>
        /// 解析一行数据
        /// </summary>
        /// <param name="text"></param>
        public ResolutionConfig(string text)
        {
            // Trim removes surrounding whitespace, including the carriage return left by splitting
            // CRLF text on '\n'.
            text = text.Trim();
            // A line needs at least two fields, or reading csvDatas[1] throws.
            string[] csvDatas = text.Split(',');

            if (String.IsNullOrEmpty(csvDatas[0]) == false)
            {
                Width = int.Parse(csvDatas[0]);
            }

            if (String.IsNullOrEmpty(csvDatas[1]) == false)
            {
                Height = int.Parse(csvDatas[1]);
            }
        }

        /// <summary>
        /// 把csv文本转成这个对象数组
        /// </summary>
        public static ResolutionConfig[] ToArray(string csvText)
        {
            csvText = csvText.Trim();

            string[] lines = csvText.Split('\n');
            int length = lines.Length - 4;
            ResolutionConfig[] trans = new ResolutionConfig[length];

            for (int i = 0; i < trans.Length; i++)
            {
                trans[i] = new ResolutionConfig(lines[i + 4]);
            }

            return trans;
        }
        public static Dictionary<int, ResolutionConfig> ToDict(string csvText)
        {
            csvText = csvText.Trim();

            string[] lines = csvText.Split('\n');
            int length = lines.Length;
            Dictionary<int, ResolutionConfig> trans = new Dictionary<int, ResolutionConfig>();

            for (int i = 4; i < length; i++)
            {
                ResolutionConfig resolutionConfig = new ResolutionConfig(lines[i]);
                trans.Add(resolutionConfig.Width, resolutionConfig);
            }

            return trans;
        }
    }
}
