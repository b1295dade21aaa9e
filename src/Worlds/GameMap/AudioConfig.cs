/*
 * Turns comma-separated text into AudioConfig records, one per line after four header lines. The
 * constructor splits a single line into six positional fields and parses the loop and weight
 * columns as integers only when they are non-empty, so blank cells stay 0. ToArray keeps the rows
 * in order in an array, while ToDict keys each record by its Id string.
 */
using EVLARO.Core;
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Worlds.GameMap
{
    [Serializable]
    public class AudioConfig
    {
        public string Id;

        ///音乐名
        public string Name;

        ///声音ID
        public string ASound;

        /// 循环
        public int Loop;

        /// 权重
        public int Weight;

        /// 备注
        public string Comment;


        /// <summary>
        /// 解析一行数据
        /// </summary>
        /// <param name="text"></param>
        public AudioConfig(string text)
        {
            // Trim also drops the carriage return that Split('\n') leaves on CRLF text, so the
            // last field has no stray character.
            text = text.Trim();
            // Each line needs at least six comma-separated fields, or the index reads below throw.
            string[] csvDatas = text.Split(',');

            Id = csvDatas[0];
            Name = csvDatas[1];
            ASound = csvDatas[2];

            // A blank cell leaves Loop at 0, and a non-numeric one makes int.Parse throw.
            if (String.IsNullOrEmpty(csvDatas[3]) == false)
            {
                Loop = int.Parse(csvDatas[3]);
            }

            if (String.IsNullOrEmpty(csvDatas[4]) == false)
            {
                Weight = int.Parse(csvDatas[4]);
            }

            Comment = csvDatas[5];
        }

        /// <summary>
        /// 把csv文本转成这个对象数组
        /// </summary>
        public static AudioConfig[] ToArray(string csvText)
        {
            csvText = csvText.Trim();

            string[] lines = csvText.Split('\n');
            int length = lines.Length - 4;

            AudioConfig[] trans = new AudioConfig[length];

            for (int i = 0; i < trans.Length; i++)
            {
                trans[i] = new AudioConfig(lines[i + 4]);
            }

            return trans;
        }
        public static Dictionary<string, AudioConfig> ToDict(string csvText)
        {
            csvText = csvText.Trim();

            string[] lines = csvText.Split('\n');
            int length = lines.Length;

            Dictionary<string, AudioConfig> trans = new Dictionary<string, AudioConfig>();


            for (int i = 4; i < length; i++)
            {
                AudioConfig audioConfig = new AudioConfig(lines[i]);
                // Dictionary.Add throws on a repeated Id, so every data row needs a distinct first
                // column.
                trans.Add(audioConfig.Id, audioConfig);
            }

            return trans;
        }

    }

}
