/*
 * Builds hero settings from a parsed CSV table. Each row fills ten fields from columns 0 to 9
 * through ScriptTextHelper parsers. ToArray and ToDict both skip the first four rows, and ToDict
 * keys the result by SoldierType.
 */
using System.Collections.Generic;
using System;
using Worlds.Battle;
using EVLARO.Core;
using UnityEngine;

namespace Worlds.GameMap
{
    [Serializable]
    public class HeroConfig
    {
        /// <summary>
        /// 角色类型
        /// </summary>
        public string SoldierType;
        /// <summary>
        /// 图标
        /// </summary>
        public string Icon;
        /// <summary>
        /// 展示形象
        /// </summary>
        public string ShowIcon;
        /// <summary>
        /// 复活cd
        /// </summary>
        public int ReliveCd;
        /// <summary>
        /// 等级
        /// </summary>
        public int Level;
        /// <summary>
        /// 开放
        /// </summary>
        public int UnLock;
        /// <summary>
        /// 血量
        /// </summary>
        public int Blood;
        /// <summary>
        /// 攻击
        /// </summary>
        public Vector2 Attack;
        /// <summary>
        /// 解锁条件显示
        /// </summary>
        public string DisplayUnLock;
        /// <summary>
        /// 描述
        /// </summary>
        public string Desc;

        /// <summary>
        /// lineIndex is the table row. The column order is fixed: for example, column 7 is read as
        /// the Vector2 Attack.
        /// </summary>
        public HeroConfig(string[,] table, int lineIndex)
        {
            SoldierType = ScriptTextHelper.Parse_string(table[lineIndex, 0]);
            Icon = ScriptTextHelper.Parse_string(table[lineIndex, 1]);
            ShowIcon = ScriptTextHelper.Parse_string(table[lineIndex, 2]);
            ReliveCd = ScriptTextHelper.Parse_int(table[lineIndex, 3]);
            Level = ScriptTextHelper.Parse_int(table[lineIndex, 4]);
            UnLock = ScriptTextHelper.Parse_int(table[lineIndex, 5]);
            Blood = ScriptTextHelper.Parse_int(table[lineIndex, 6]);
            Attack = ScriptTextHelper.Parse_Vector2(table[lineIndex, 7]);
            DisplayUnLock = ScriptTextHelper.Parse_string(table[lineIndex, 8]);
            Desc = ScriptTextHelper.Parse_string(table[lineIndex, 9]);
        }

        public static HeroConfig[] ToArray(string csvText)
        {
            var csv = CsvHelper.Parse2(csvText);
            // A table of 10 rows gives 6 configs, from rows 4 to 9. With fewer than four rows, len
            // is negative and the array allocation throws OverflowException.
            int len = csv.GetLength(0) - 4;
            var arr = new HeroConfig[len];
            for (int i = 0; i < arr.Length; i++)
            {
                arr[i] = new HeroConfig(csv, i + 4);
            }

            return arr;
        }

        public static Dictionary<string, HeroConfig> ToDict(string csvText)
        {
            var csv = CsvHelper.Parse2(csvText);
            int len = csv.GetLength(0);
            var dict = new Dictionary<string, HeroConfig>();
            for (int i = 4; i < len; i++)
            {
                var cfg = new HeroConfig(csv, i);
                // Dictionary.Add throws ArgumentException when a SoldierType appears twice.
                dict.Add(cfg.SoldierType, cfg);
            }

            return dict;
        }
    }
}
