/*
 * Turns a battle-level CSV into one configuration object per data row. CsvHelper.Parse2 produces a
 * two-dimensional string table. ToArray and ToDict both skip its first four rows and pass each
 * remaining row index to the constructor, which reads 26 fixed columns through ScriptTextHelper
 * converters. ToArray keeps file order, while ToDict indexes the same objects by SceneOrder.
 */
using EVLARO.Core;
using System;
using System.Collections.Generic;
using UnityEngine;
using Worlds.GameMap;

namespace Worlds.Battle
{
    /// <summary>
    /// 战斗关卡配置
    /// </summary>
    [Serializable]
    public class BattleSceneConfig
    {
        public int SceneOrder;//关卡编号
        public int SceneID;//关卡ID
        public int SceneMapID;//配置ID:场景名字、英雄、金币、生命、AI、限制英雄id
        public bool Enable;//是否启动
        public int[] UnlockOrder;//完成一关后解锁的其他关卡编号
        public SceneMode SceneMode;

        public int Landform;//地形，0为默认地形，1为海洋地形(前景摆放不了塔了)
        public int LoadingId;
        public int HP;
        public int Gold;
        public string[] Heros;
        public int HeroScore;//关卡英雄获取积分值，由默认英雄配置表和大厅修改值决定
        public bool DisableHero;//true为该关卡无法使用任何英雄，如果是其他关卡同一存档解锁的话，那么还是可以进这一关使用的。
        public bool DisableCartTalent;//true为该关无法使用任何小车天赋
        public int[] DisableTowers;
        public int SupportSkillLevel;
        public Vector2[] BuildLock;//lock build                                                                                                                          
        public SkillNames[] SkillLock;//lock skill
        public string Icon;//关卡图标
        public string NewTowerTip;//解锁新塔弹窗
        public WindDirection[] WindDirection;// 关卡刮风方向
        public string Cartoon;//开始动画

        public string Name;//关名
        public string LangName;
        public string Details;
        public string LangDetails;

        /// <summary>
        /// Reads columns 0 to 25 of row lineIndex by position, not by header, so the column order
        /// in the sheet must match these assignments exactly, and the table needs at least 26
        /// columns or indexing throws. Multi-value cells such as UnlockOrder, Heros, DisableTowers,
        /// BuildLock, SkillLock and WindDirection are split by the ScriptTextHelper array parsers.
        /// </summary>
        public BattleSceneConfig(string[,] table,int lineIndex)
        {
            SceneOrder = ScriptTextHelper.Parse_int(table[lineIndex,0]);
            SceneID = ScriptTextHelper.Parse_int(table[lineIndex,1]);
            SceneMapID = ScriptTextHelper.Parse_int(table[lineIndex,2]);
            Enable = ScriptTextHelper.Parse_bool(table[lineIndex,3]);
            UnlockOrder = ScriptTextHelper.Parse_ints(table[lineIndex,4]);
            SceneMode = ScriptTextHelper.Parse_enum<SceneMode>(table[lineIndex,5]);

            Landform = ScriptTextHelper.Parse_int(table[lineIndex,6]);
            LoadingId = ScriptTextHelper.Parse_int(table[lineIndex,7]);
            HP = ScriptTextHelper.Parse_int(table[lineIndex,8]);
            Gold = ScriptTextHelper.Parse_int(table[lineIndex,9]);
            Heros = ScriptTextHelper.Parse_strings(table[lineIndex,10]);
            HeroScore = ScriptTextHelper.Parse_int(table[lineIndex,11]);
            DisableHero = ScriptTextHelper.Parse_bool(table[lineIndex,12]);
            DisableCartTalent = ScriptTextHelper.Parse_bool(table[lineIndex,13]);
            DisableTowers = ScriptTextHelper.Parse_ints(table[lineIndex,14]);
            SupportSkillLevel = ScriptTextHelper.Parse_int(table[lineIndex,15]);
            BuildLock = ScriptTextHelper.Parse_Vector2s(table[lineIndex,16]);
            SkillLock = ScriptTextHelper.Parse_enums<SkillNames>(table[lineIndex,17]);
            Icon = ScriptTextHelper.Parse_string(table[lineIndex,18]);
            NewTowerTip = ScriptTextHelper.Parse_string(table[lineIndex,19]);
            WindDirection = ScriptTextHelper.Parse_enums<WindDirection>(table[lineIndex,20]);
            Cartoon = ScriptTextHelper.Parse_string(table[lineIndex,21]);
            Name = ScriptTextHelper.Parse_string(table[lineIndex,22]);
            LangName = ScriptTextHelper.Parse_string(table[lineIndex,23]);
            Details = ScriptTextHelper.Parse_string(table[lineIndex,24]);
            LangDetails = ScriptTextHelper.Parse_string(table[lineIndex,25]);
        }

        public static BattleSceneConfig[] ToArray(string csvText)
        {
            var table =CsvHelper.Parse2(csvText);
            // The four header rows hold descriptions, so a table of 14 rows yields 10 configs, and
            // array slot 0 is built from table row 4. The table needs at least four rows, or the
            // array size goes negative.
            int lineCount = table.GetLength(0) - 4;//前面4行都是中文描述
            BattleSceneConfig[] configs = new BattleSceneConfig[lineCount];
            for (int row = 0; row < lineCount; row++)
            {
                configs[row] = new BattleSceneConfig(table, row + 4);
            }
            return configs;
        }

        /// <summary>
        /// Walks the same rows, 4 onward, as ToArray, keyed by SceneOrder. Dictionary.Add throws if
        /// two rows share a SceneOrder, so level numbers must be unique in the sheet.
        /// </summary>
        public static Dictionary<int, BattleSceneConfig> ToDict(string csvText)
        {
            var table = CsvHelper.Parse2(csvText);
            int lineCount = table.GetLength(0);
            var result = new Dictionary<int, BattleSceneConfig>();
            for (int lineIndex = 4; lineIndex < lineCount; lineIndex++)
            {
                BattleSceneConfig config = new BattleSceneConfig(table, lineIndex);
                result.Add(config.SceneOrder, config);
            }
            return result;
        }
    }
}
