/*
 * Builds hero talent entries from CSV text, one line per entry. Each line is split on commas
 * directly, so a field cannot contain a comma. Lines with fewer than nine fields throw
 * IndexOutOfRangeException. Empty numeric fields leave 0, while non-numeric ones make int.Parse
 * throw FormatException. ToArray and ToDict skip the first four lines, and ToDict keys by
 * SoldierType.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Worlds.Battle;
using EVLARO.Core;

namespace Worlds.GameMap
{
    [Serializable]
    public class HeroTalentConfig
    {
        /// <summary>
        /// 角色类型
        /// </summary>
        public string SoldierType;
        /// <summary>
        /// ID
        /// </summary>
        public int ID;
        /// <summary>
        /// 层级
        /// </summary>
        public int Index;
        /// <summary>
        /// 星级
        /// </summary>
        public int Stars;
        /// <summary>
        /// 展示动画
        /// </summary>
        public string Spine;
        /// <summary>
        /// 技能图标
        /// </summary>
        public string SkillIcon;
        /// <summary>
        /// 技能
        /// </summary>
        public SkillNames Skill;
        /// <summary>
        /// 技能等级
        /// </summary>
        public int Level;
        /// <summary>
        /// 技能描述
        /// </summary>
        public string SkillDes;

        public HeroTalentConfig(string text)
        {
            // Trimming first keeps surrounding whitespace, such as a trailing carriage return, out
            // of SkillDes.
            text = text.Trim();
            var arr = text.Split(',');
            SoldierType = arr[0];
            if (!string.IsNullOrEmpty(arr[1]))
            {
                ID = int.Parse(arr[1]);
            }
            if (!string.IsNullOrEmpty(arr[2]))
            {
                Index = int.Parse(arr[2]);
            }
            if (!string.IsNullOrEmpty(arr[3]))
            {
                Stars = int.Parse(arr[3]);
            }
            Spine = arr[4];
            SkillIcon = arr[5];
            if (!string.IsNullOrEmpty(arr[6]))
            {
                // The cast accepts any integer, whether or not SkillNames defines it.
                Skill = (SkillNames)int.Parse(arr[6]);
            }
            if (!string.IsNullOrEmpty(arr[7]))
            {
                Level = int.Parse(arr[7]);
            }

            SkillDes = arr[8];
        }

        public static HeroTalentConfig[] ToArray(string csvText)
        {
            var csv = StringHelper.ToCsvLines(csvText);
            var arr = new HeroTalentConfig[csv.Length - 4];
            for (int i = 0; i < arr.Length; i++)
            {
                arr[i] = new HeroTalentConfig(csv[i + 4]);
            }

            return arr;
        }

        public static Dictionary<string, HeroTalentConfig> ToDict(string csvText)
        {
            var csv = StringHelper.ToCsvLines(csvText);
            var dict = new Dictionary<string, HeroTalentConfig>();
            for (int i = 4; i < csv.Length; i++)
            {
                var cfg = new HeroTalentConfig(csv[i]);
                // A repeated SoldierType makes Dictionary.Add throw ArgumentException.
                dict.Add(cfg.SoldierType, cfg);
            }

            return dict;
        }
    }
}
