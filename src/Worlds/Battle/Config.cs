/*
 * Turns configuration text into battle config objects: soldier spawn entries, soldier stats, Spine
 * animation name redirects and tower definitions. SoldierBuildConfig, SpineAnimNameRedirect and
 * TowerConfig each parse one raw text line. They split fields on commas, list items on apostrophes
 * and two-number vectors on a backslash. SoldierConfig instead reads its cells from a 2D table
 * built by CsvHelper.Parse2. Every class has a static ToArray, which keeps all data rows in order,
 * and a ToDict, which keys rows by one field; both start at the fifth line or row. In the
 * line-based parsers an empty numeric, enum, vector or list cell leaves the field at its default
 * (0, zero vector or null).
 */
using System.Collections.Generic;
using UnityEngine;
using EVLARO.Core;
using System;

namespace Worlds.Battle
{
    /// <summary>
    /// One spawn entry parsed from a single comma-separated line with seven fields in this order:
    /// TurnID, SoldierID, Count, Delay, PathIDs, StartTime, Mode.
    /// </summary>
    [Serializable]
    public class SoldierBuildConfig
    {
        public int TurnID;
        public string SoldierID;
        public int Count;
        public float Delay;
        /// <summary>
        /// Null when the path cell is empty; otherwise holds one int per apostrophe-separated item.
        /// </summary>
        public int[] PathIDs;
        public float StartTime;
        public int Mode;

        public SoldierBuildConfig() { }

        /// <summary>
        /// Trimming first also strips the trailing carriage return left when ToArray and ToDict
        /// split on '\n' alone. The line must yield at least seven comma fields or indexing throws
        /// IndexOutOfRangeException, and a non-empty integer cell that int.Parse rejects throws
        /// FormatException. Example: "3,s01,5,1.5,1'2,0,1" gives TurnID 3, SoldierID s01, Count 5,
        /// PathIDs {1, 2} and Mode 1, with Delay and StartTime read by
        /// ScriptTextHelper.Parse_float.
        /// </summary>
        public SoldierBuildConfig(string text)
        {
            text = text.Trim();
            string[] splitText = text.Split(',');
            if (!string.IsNullOrEmpty(splitText[0])) TurnID = int.Parse(splitText[0]);
            // Taken without an empty check, so a blank cell yields an empty string rather than
            // null.
            SoldierID = splitText[1];
            if (!string.IsNullOrEmpty(splitText[2])) Count = int.Parse(splitText[2]);
            if (!string.IsNullOrEmpty(splitText[3])) Delay = ScriptTextHelper.Parse_float(splitText[3]);
            if (!string.IsNullOrEmpty(splitText[4]))
            {
                // An item with no apostrophe gives a one-element array; an empty item, as in
                // "1''2", makes int.Parse throw.
                string[] splitText_sub1 = splitText[4].Split('\'');
                PathIDs = new int[splitText_sub1.Length];
                for (int i = 0; i < splitText_sub1.Length; i++)
                {
                    PathIDs[i] = int.Parse(splitText_sub1[i]);
                }
            }
            if (!string.IsNullOrEmpty(splitText[5])) StartTime = ScriptTextHelper.Parse_float(splitText[5]);
            if (!string.IsNullOrEmpty(splitText[6])) Mode = int.Parse(splitText[6]);
        }

        /// <summary>
        /// Keeps every line after the first four, in file order. Trimming the whole text drops
        /// trailing blank lines. Input with fewer than four lines makes the array length negative,
        /// and the allocation throws.
        /// </summary>
        public static SoldierBuildConfig[] ToArray(string csvText)
        {
            csvText = csvText.Trim();
            string[] lines = csvText.Split('\n');
            SoldierBuildConfig[] array = new SoldierBuildConfig[lines.Length - 4];
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = new SoldierBuildConfig(lines[i + 4]);
            }
            return array;
        }

        /// <summary>
        /// Keys each parsed row by TurnID. Dictionary.Add throws ArgumentException when two rows
        /// share a TurnID, so a sheet loaded here may hold only one entry per turn, while ToArray
        /// accepts repeats. A row with an empty TurnID cell is keyed 0.
        /// </summary>
        public static Dictionary<int, SoldierBuildConfig> ToDict(string csvText)
        {
            csvText = csvText.Trim();
            string[] lines = csvText.Split('\n');
            Dictionary<int, SoldierBuildConfig> dict = new();
            for (int i = 4; i < lines.Length; i++)
            {
                SoldierBuildConfig config = new(lines[i]);
                dict.Add(config.TurnID, config);
            }
            return dict;
        }
    }

    /// <summary>
    /// Soldier stats read from 34 cells (columns 0 to 33) of one table row. How an empty or
    /// malformed cell is handled depends on the ScriptTextHelper parser used for that cell.
    /// </summary>
    [Serializable]
    public class SoldierConfig
    {
        public string SoldierType;
        public string Name;
        public Faction Faction;
        public Faction[] AlertFactions;
        public TerrainType[] MoveArea;
        public MovingType[] AlertMovingState;
        public int LifeLevel;
        public int CoreAttack;
        public string Icon;
        public Vector2 GraphicSize;
        public Vector2 GraphicOffset;
        public string BloodColor;
        public string Bloodstain;
        public float BaseVelocity;
        public float[] BaseHP;
        public float HPRecovery;
        public string SpineAnimAsset;
        public PowerType NearPowerType;
        public Vector2 NearPower;
        public float NearAttackRange;
        public float NearAttackSpeed;
        public PowerType FarPowerType;
        public Vector2 FarPower;
        public float FarAttackRange;
        public float FarAttackSpeed;
        public string Alert;
        public float Resistance;
        public float Dodge;
        public float Crit;
        public ResistanceType ResistanceType;
        public int Bounty;
        public SkillNames[] Skill_IDs;
        public int Death;
        public float CorpseTime;

        /// <summary>
        /// lineIndex is a row of the parsed table, not of the raw text, and the table needs at
        /// least 34 columns or indexing throws. Enum lists, float lists and vectors come from
        /// Parse_enums, Parse_floats and Parse_Vector2, so each cell's format is whatever those
        /// helpers accept.
        /// </summary>
        public SoldierConfig(string[,] table, int lineIndex)
        {
            SoldierType = ScriptTextHelper.Parse_string(table[lineIndex, 0]);
            Name = ScriptTextHelper.Parse_string(table[lineIndex, 1]);
            Faction = ScriptTextHelper.Parse_enum<Faction>(table[lineIndex, 2]);
            AlertFactions = ScriptTextHelper.Parse_enums<Faction>(table[lineIndex, 3]);
            MoveArea = ScriptTextHelper.Parse_enums<TerrainType>(table[lineIndex, 4]);
            AlertMovingState = ScriptTextHelper.Parse_enums<MovingType>(table[lineIndex, 5]);
            LifeLevel = ScriptTextHelper.Parse_int(table[lineIndex, 6]);
            CoreAttack = ScriptTextHelper.Parse_int(table[lineIndex, 7]);
            Icon = ScriptTextHelper.Parse_string(table[lineIndex, 8]);
            GraphicSize = ScriptTextHelper.Parse_Vector2(table[lineIndex, 9]);
            GraphicOffset = ScriptTextHelper.Parse_Vector2(table[lineIndex, 10]);
            BloodColor = ScriptTextHelper.Parse_string(table[lineIndex, 11]);
            Bloodstain = ScriptTextHelper.Parse_string(table[lineIndex, 12]);
            BaseVelocity = ScriptTextHelper.Parse_float(table[lineIndex, 13]);
            BaseHP = ScriptTextHelper.Parse_floats(table[lineIndex, 14]);
            HPRecovery = ScriptTextHelper.Parse_float(table[lineIndex, 15]);
            SpineAnimAsset = ScriptTextHelper.Parse_string(table[lineIndex, 16]);
            NearPowerType = ScriptTextHelper.Parse_enum<PowerType>(table[lineIndex, 17]);
            NearPower = ScriptTextHelper.Parse_Vector2(table[lineIndex, 18]);
            NearAttackRange = ScriptTextHelper.Parse_float(table[lineIndex, 19]);
            NearAttackSpeed = ScriptTextHelper.Parse_float(table[lineIndex, 20]);
            FarPowerType = ScriptTextHelper.Parse_enum<PowerType>(table[lineIndex, 21]);
            FarPower = ScriptTextHelper.Parse_Vector2(table[lineIndex, 22]);
            FarAttackRange = ScriptTextHelper.Parse_float(table[lineIndex, 23]);
            FarAttackSpeed = ScriptTextHelper.Parse_float(table[lineIndex, 24]);
            Alert = ScriptTextHelper.Parse_string(table[lineIndex, 25]);
            Resistance = ScriptTextHelper.Parse_float(table[lineIndex, 26]);
            Dodge = ScriptTextHelper.Parse_float(table[lineIndex, 27]);
            Crit = ScriptTextHelper.Parse_float(table[lineIndex, 28]);
            ResistanceType = ScriptTextHelper.Parse_enum<ResistanceType>(table[lineIndex, 29]);
            Bounty = ScriptTextHelper.Parse_int(table[lineIndex, 30]);
            Skill_IDs = ScriptTextHelper.Parse_enums<SkillNames>(table[lineIndex, 31]);
            Death = ScriptTextHelper.Parse_int(table[lineIndex, 32]);
            CorpseTime = ScriptTextHelper.Parse_float(table[lineIndex, 33]);
        }

        public static SoldierConfig[] ToArray(string csvText)
        {
            // Rows come from CsvHelper rather than a raw newline split, so the row count is the
            // table's first dimension.
            string[,] table = CsvHelper.Parse2(csvText);
            int rows = table.GetLength(0);
            // Data starts at table row 4; a table of 10 rows yields 6 configs, built from rows 4
            // to 9.
            int arrayLength = rows - 4;
            SoldierConfig[] array = new SoldierConfig[arrayLength];
            for (int i = 0; i < arrayLength; i++)
            {
                array[i] = new SoldierConfig(table, i + 4);
            }
            return array;
        }

        public static Dictionary<string, SoldierConfig> ToDict(string csvText)
        {
            string[,] table = CsvHelper.Parse2(csvText);
            int rows = table.GetLength(0);
            Dictionary<string, SoldierConfig> dict = new();
            for (int i = 4; i < rows; i++)
            {
                SoldierConfig config = new(table, i);
                // Keyed by SoldierType; a repeated SoldierType makes Dictionary.Add throw.
                dict.Add(config.SoldierType, config);
            }
            return dict;
        }
    }

    /// <summary>
    /// One redirect row parsed from a comma line of seven fields: SoldierID, Rotate,
    /// SoldierAnimState, SkillId, SkillLevel, AnimName and Flip.
    /// </summary>
    [Serializable]
    public class SpineAnimNameRedirect
    {
        public string SoldierID;
        public Vector2 Rotate;
        public SoldierAnimState SoldierAnimState;
        public int SkillId;
        public int SkillLevel;
        public string AnimName;
        public bool Flip;

        public SpineAnimNameRedirect(string text)
        {
            text = text.Trim();
            string[] splitText = text.Split(',');
            SoldierID = splitText[0];
            if (!string.IsNullOrEmpty(splitText[1]))
            {
                // Rotate is two floats joined by a backslash, so 0\90 gives (0, 90). A cell
                // without a backslash makes the second index throw.
                string[] splitText_sub1 = splitText[1].Split('\\');
                Rotate = new(
                    ScriptTextHelper.Parse_float(splitText_sub1[0]),
                    ScriptTextHelper.Parse_float(splitText_sub1[1]));
            }
            // The integer is cast straight to the enum, so a number with no named member is stored
            // without error.
            if (!string.IsNullOrEmpty(splitText[2])) SoldierAnimState = (SoldierAnimState)int.Parse(splitText[2]);
            if (!string.IsNullOrEmpty(splitText[3])) SkillId = int.Parse(splitText[3]);
            if (!string.IsNullOrEmpty(splitText[4])) SkillLevel = int.Parse(splitText[4]);
            AnimName = splitText[5];
            // Any non-zero integer sets Flip, so 1 and 2 both mean true and 0 means false; an
            // empty cell leaves false.
            if (!string.IsNullOrEmpty(splitText[6])) Flip = int.Parse(splitText[6]) != 0;
        }

        public static SpineAnimNameRedirect[] ToArray(string csvText)
        {
            csvText = csvText.Trim();
            string[] lines = csvText.Split('\n');
            SpineAnimNameRedirect[] array = new SpineAnimNameRedirect[lines.Length - 4];
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = new SpineAnimNameRedirect(lines[i + 4]);
            }
            return array;
        }

        public static Dictionary<string, SpineAnimNameRedirect> ToDict(string csvText)
        {
            csvText = csvText.Trim();
            string[] lines = csvText.Split('\n');
            Dictionary<string, SpineAnimNameRedirect> dict = new();
            for (int i = 4; i < lines.Length; i++)
            {
                SpineAnimNameRedirect config = new(lines[i]);
                // Keyed by SoldierID alone, so two rows for the same soldier with different state
                // or skill values make Dictionary.Add throw; ToArray keeps them all.
                dict.Add(config.SoldierID, config);
            }
            return dict;
        }
    }

    /// <summary>
    /// Tower definition parsed from one comma line of at least 19 fields. List cells split on
    /// apostrophes, and the Size cell splits on a backslash into two floats.
    /// </summary>
    [Serializable]
    public class TowerConfig
    {
        public TowerType TowerType;
        public int Level;
        public string Name;
        public Faction Faction;
        public Vector2 Size;
        public string[] TopSoldiers;
        public string[] BottomSoldiers;
        public float GroupAlearRange;
        public float GroupMovingRange;
        public float RebirthsTime;
        public string[] Spines;
        public string Icon1;
        public string Icon2;
        public string Icon3;
        public string[] Landforms;
        public string[] Outline;
        public string Summary;
        public string[] Fields;
        public string[] Skills;

        /// <summary>
        /// Name, Icon1, Icon2, Icon3 and Summary are stored raw and become empty strings when
        /// blank, and each list field stays null when its cell is empty. TowerType and Faction are
        /// cast from integers with no range check.
        /// </summary>
        public TowerConfig(string text)
        {
            text = text.Trim();
            string[] splitText = text.Split(',');
            if (!string.IsNullOrEmpty(splitText[0])) TowerType = (TowerType)int.Parse(splitText[0]);
            if (!string.IsNullOrEmpty(splitText[1])) Level = int.Parse(splitText[1]);
            Name = splitText[2];
            if (!string.IsNullOrEmpty(splitText[3])) Faction = (Faction)int.Parse(splitText[3]);
            if (!string.IsNullOrEmpty(splitText[4]))
            {
                string[] splitText_sub1 = splitText[4].Split('\\');
                Size = new(
                    ScriptTextHelper.Parse_float(splitText_sub1[0]),
                    ScriptTextHelper.Parse_float(splitText_sub1[1]));
            }
            if (!string.IsNullOrEmpty(splitText[5]))
            {
                // Element-wise copy of the split result: "a'b" gives TopSoldiers {a, b}. The same
                // pattern repeats for BottomSoldiers, Spines, Landforms, Outline, Fields and
                // Skills.
                string[] splitText_sub1 = splitText[5].Split('\'');
                TopSoldiers = new string[splitText_sub1.Length];
                for (int i = 0; i < splitText_sub1.Length; i++)
                {
                    TopSoldiers[i] = splitText_sub1[i];
                }
            }
            if (!string.IsNullOrEmpty(splitText[6]))
            {
                string[] splitText_sub1 = splitText[6].Split('\'');
                BottomSoldiers = new string[splitText_sub1.Length];
                for (int i = 0; i < splitText_sub1.Length; i++)
                {
                    BottomSoldiers[i] = splitText_sub1[i];
                }
            }
            if (!string.IsNullOrEmpty(splitText[7])) GroupAlearRange = ScriptTextHelper.Parse_float(splitText[7]);
            if (!string.IsNullOrEmpty(splitText[8])) GroupMovingRange = ScriptTextHelper.Parse_float(splitText[8]);
            if (!string.IsNullOrEmpty(splitText[9])) RebirthsTime = ScriptTextHelper.Parse_float(splitText[9]);
            if (!string.IsNullOrEmpty(splitText[10]))
            {
                string[] splitText_sub1 = splitText[10].Split('\'');
                Spines = new string[splitText_sub1.Length];
                for (int i = 0; i < splitText_sub1.Length; i++)
                {
                    Spines[i] = splitText_sub1[i];
                }
            }
            Icon1 = splitText[11];
            Icon2 = splitText[12];
            Icon3 = splitText[13];
            if (!string.IsNullOrEmpty(splitText[14]))
            {
                string[] splitText_sub1 = splitText[14].Split('\'');
                Landforms = new string[splitText_sub1.Length];
                for (int i = 0; i < splitText_sub1.Length; i++)
                {
                    Landforms[i] = splitText_sub1[i];
                }
            }
            if (!string.IsNullOrEmpty(splitText[15]))
            {
                string[] splitText_sub1 = splitText[15].Split('\'');
                Outline = new string[splitText_sub1.Length];
                for (int i = 0; i < splitText_sub1.Length; i++)
                {
                    Outline[i] = splitText_sub1[i];
                }
            }
            Summary = splitText[16];
            if (!string.IsNullOrEmpty(splitText[17]))
            {
                string[] splitText_sub1 = splitText[17].Split('\'');
                Fields = new string[splitText_sub1.Length];
                for (int i = 0; i < splitText_sub1.Length; i++)
                {
                    Fields[i] = splitText_sub1[i];
                }
            }
            if (!string.IsNullOrEmpty(splitText[18]))
            {
                string[] splitText_sub1 = splitText[18].Split('\'');
                Skills = new string[splitText_sub1.Length];
                for (int i = 0; i < splitText_sub1.Length; i++)
                {
                    Skills[i] = splitText_sub1[i];
                }
            }
        }

        /// <summary>
        /// Same line handling as the other ToArray methods: the first four lines are skipped and
        /// each remaining line is parsed in order.
        /// </summary>
        public static TowerConfig[] ToArray(string csvText)
        {
            csvText = csvText.Trim();
            string[] lines = csvText.Split('\n');
            TowerConfig[] array = new TowerConfig[lines.Length - 4];
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = new TowerConfig(lines[i + 4]);
            }
            return array;
        }

        public static Dictionary<TowerType, TowerConfig> ToDict(string csvText)
        {
            csvText = csvText.Trim();
            string[] lines = csvText.Split('\n');
            Dictionary<TowerType, TowerConfig> dict = new();
            for (int i = 4; i < lines.Length; i++)
            {
                TowerConfig config = new(lines[i]);
                // Keyed by TowerType only, although each row also carries a Level. Two rows with
                // one TowerType at different levels make Dictionary.Add throw, so such sheets load
                // only through ToArray.
                dict.Add(config.TowerType, config);
            }
            return dict;
        }
    }
}
