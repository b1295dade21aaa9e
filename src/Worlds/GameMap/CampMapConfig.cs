/*
 * Builds CampMapConfig records from CSV text that CsvHelper.Parse2 turns into a two-dimensional
 * string grid indexed by row and then column. The constructor reads six fixed columns of one row
 * through ScriptTextHelper converters, and column 3 becomes an array of Vector2 positions. ToArray
 * and ToDict both skip the first four rows as headers. The array keeps row order, and the
 * dictionary is keyed by MapID.
 */
using EVLARO.Core;
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Worlds.GameMap
{
    [Serializable]
    public class CampMapConfig
    {
        public int MapID;

        public string Icon;
        public string Prefab;
        public Vector2[] Pos;
        public int UnLock;
        public string DisplayUnLock;



        /// <summary>
        /// 解析一行数据
        /// </summary>
        public CampMapConfig(string[,] table, int lineIndex)
        {
            MapID = ScriptTextHelper.Parse_int(table[lineIndex, 0]);
            Icon = ScriptTextHelper.Parse_string(table[lineIndex, 1]);
            Prefab = ScriptTextHelper.Parse_string(table[lineIndex, 2]);
            Pos=ScriptTextHelper.Parse_Vector2s(table[lineIndex, 3]);
            UnLock = ScriptTextHelper.Parse_int(table[lineIndex, 4]);
            DisplayUnLock = ScriptTextHelper.Parse_string(table[lineIndex, 5]);
        }

        /// <summary>
        /// 把csv文本转成这个对象数组
        /// </summary>
        public static CampMapConfig[] ToArray(string csvText)
        {
            string[,] table = CsvHelper.Parse2(csvText);
            // Rows 0 to 3 are headers, so a 7-row table gives 3 records built from rows 4, 5 and
            // 6.
            int toRowCount = table.GetLength(0) - 4;
            CampMapConfig[] trans = new CampMapConfig[toRowCount];

            for (int i = 0; i < trans.Length; i++)
            {
                trans[i] = new CampMapConfig(table, i + 4);
            }

            return trans;
        }
        public static Dictionary<int, CampMapConfig> ToDict(string csvText)
        {
            string[,] table = CsvHelper.Parse2(csvText);
            int toRowCount = table.GetLength(0);
            Dictionary<int, CampMapConfig> trans = new Dictionary<int, CampMapConfig>();


            for (int i = 4; i < toRowCount; i++)
            {
                CampMapConfig campMapConfig = new CampMapConfig(table, i);
                // Add throws if two rows share a MapID.
                trans.Add(campMapConfig.MapID, campMapConfig);
            }

            return trans;
        }
    }
}
