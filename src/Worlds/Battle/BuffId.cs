/*
 * Parses buff definitions from comma-separated text, one line per buff. ToArray and ToDict trim
 * the whole text, split it on newlines, skip the first four lines and pass each remaining line to
 * the string constructor. ToDict keys the results by ID. Clone builds a new instance with every
 * field value copied.
 */
using UnityEngine;
using EVLARO.Core;
using System;
using System.Collections.Generic;

namespace Worlds.Battle
{
    [Serializable]
    public class BuffId : System.ICloneable
    {
        public int ID;//ID
        public BuffType Type;//Buff类型
        public string Name;//内置名
        public string TowerPrefab;//真正的塔父节点，取不到会取Tower的Body节点
        public string Prefab;//外观变化
        public BoneNode Node;//出现在的节点
        public string Text;//飘字

        public float KeepTime;//延续时间
        public float StepTime;//时间间隔
        public float Value1 = 0; //按不同BuffType解析后的数据
        public float Value2 = 0;

        public string Title;//BUFF说明标题
        public string Summary;//Buff说明

        /// <summary>
        /// Splits on plain commas with no quote handling, so no cell may contain a comma, and the
        /// line needs at least 13 cells or reading arr[12] throws. Empty numeric cells leave the
        /// field at its default, which is 0 for numbers and enums. Text cells are stored as-is,
        /// including empty strings. Trimming first also strips a trailing carriage return left by
        /// Windows line endings.
        /// </summary>
        public BuffId(string text)
        {
            text = text.Trim();
            string[] arr = text.Split(new char[] { ',' });
            if (!String.IsNullOrEmpty(arr[0]))
            {
                ID = int.Parse(arr[0]);
            }
            if (!String.IsNullOrEmpty(arr[1]))
            {
                Type = (BuffType)int.Parse(arr[1]);
            }
            Name = arr[2];
            TowerPrefab = arr[3];
            Prefab = arr[4];
            if (!String.IsNullOrEmpty(arr[5]))
            {
                Node = (BoneNode)int.Parse(arr[5]);
            }
            Text = arr[6];
            if (!String.IsNullOrEmpty(arr[7]))
            {
                KeepTime = ScriptTextHelper.Parse_float(arr[7]);
            }
            if (!String.IsNullOrEmpty(arr[8]))
            {
                StepTime = ScriptTextHelper.Parse_float(arr[8]);
            }
            if (!String.IsNullOrEmpty(arr[9]))
            {
                Value1 = ScriptTextHelper.Parse_float(arr[9]);
            }
            if (!String.IsNullOrEmpty(arr[10]))
            {
                Value2 = ScriptTextHelper.Parse_float(arr[10]);
            }

            Title = arr[11];
            Summary = arr[12];
        }

        public BuffId()
        {
        }

        public static BuffId[] ToArray(string csvText)
        {
            //要约定读取4行(不包含首行，只把前4行当做注释行)
            csvText = csvText.Trim();
            string[] rows = csvText.Split(new char[] { '\n' });
            BuffId[] configs = new BuffId[rows.Length - 4];
            for (int row = 0; row < configs.Length; row++)
            {
                configs[row] = new BuffId(rows[row + 4]);
            }
            return configs;
        }

        public static Dictionary<int, BuffId> ToDict(string csvText)
        {
            //要约定读取4行(不包含首行，只把前4行当做注释行)
            csvText = csvText.Trim();
            string[] rows = csvText.Split(new char[] { '\n' });
            var result = new Dictionary<int, BuffId>();
            for (int row = 4; row < rows.Length; row++)
            {
                BuffId config = new BuffId(rows[row]);
                // Two lines with the same ID make Dictionary.Add throw.
                result.Add(config.ID, config);
            }
            return result;
        }
        public object Clone()
        {
            return new BuffId()
            {
                ID = this.ID,
                KeepTime = this.KeepTime,
                Name = this.Name,
                Node = this.Node,
                Prefab = this.Prefab,
                StepTime = this.StepTime,
                Summary = this.Summary,
                Text = this.Text,
                Title = this.Title,
                TowerPrefab = this.TowerPrefab,
                Type = this.Type,
                Value1 = this.Value1,
                Value2 = this.Value2
            };
        }
    }
}
