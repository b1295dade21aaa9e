/*
 * Loads tower build and upgrade operations from comma-separated text, one line per operation. Each
 * line links an origin tower type and level to a message ID, a price list, icon names, an unlock
 * level, the target tower type and level, and tooltip data. ToArray and ToDict trim the text,
 * split it on newlines, skip the first four lines and construct one object per remaining line.
 * ToDict keys them by Origin_TowerType.
 */
using EVLARO.Core;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle
{
    /// <summary>
    /// 建筑操作配置数据
    /// </summary>
    [Serializable]
    public class BuildOperateConfig
    {
        public TowerType Origin_TowerType;
        public int Origin_TowerLevel;
        public BattleWorldMsgID OperateID;
        public int Position;//图标标记位置
        public float[] Price;//价格
        public string Preview;//预览
        public string RangeColor;//范围颜色
        public string LvUp_Icon;//升级图标
        public string LvUp_Select;//升级选中图标
        public string LvUp_Disicon;//升级无效的图标
        public int UnlockLevel;
        public TowerType Target_TowerType;
        public int Target_ToweLevel;
        public int[] Tip_Fields;//tip展示字段
        public string Tip_Summary;//描述
        public string[] Tip_Info;//tip信息
        public string Other;

        /// <summary>
        /// Needs at least 17 comma-separated cells. Cells 4, 13 and 15 hold lists separated by
        /// apostrophes, since a comma would end the cell. An empty list cell leaves that array null
        /// rather than empty, so readers of Price, Tip_Fields and Tip_Info must check for null.
        /// </summary>
        public BuildOperateConfig(string text)
        {
            text = text.Trim();
            string[] arr = text.Split(new char[] { ',' });
            if (!String.IsNullOrEmpty(arr[0]))
            {
                Origin_TowerType = (TowerType)int.Parse(arr[0]);
            }
            if (!String.IsNullOrEmpty(arr[1]))
            {
                Origin_TowerLevel = int.Parse(arr[1]);
            }
            if (!String.IsNullOrEmpty(arr[2]))
            {
                OperateID = (BattleWorldMsgID)int.Parse(arr[2]);
            }
            if (!String.IsNullOrEmpty(arr[3]))
            {
                Position = int.Parse(arr[3]);
            }
            if (!String.IsNullOrEmpty(arr[4]))
            {
                // For example, "100'150'200" gives Price three entries, 100, 150 and 200, one for
                // each apostrophe-separated part.
                string[] temp = arr[4].Split(new char[] { '\'' });

                Price = new float[temp.Length];
                for (int i = 0; i < temp.Length; i++)
                {
                    Price[i] = ScriptTextHelper.Parse_float(temp[i]);
                }
            }
            
            Preview = arr[5];
            RangeColor = arr[6];
            LvUp_Icon = arr[7];
            LvUp_Select = arr[8];
            LvUp_Disicon = arr[9];
            if (!String.IsNullOrEmpty(arr[10]))
            {
                UnlockLevel = int.Parse(arr[10]);
            }
            if (!String.IsNullOrEmpty(arr[11]))
            {
                Target_TowerType = (TowerType)int.Parse(arr[11]);
            }
            if (!String.IsNullOrEmpty(arr[12]))
            {
                Target_ToweLevel = int.Parse(arr[12]);
            }
            if (!String.IsNullOrEmpty(arr[13]))
            {
                string[] temp = arr[13].Split(new char[] { '\'' });
                Tip_Fields = new int[temp.Length];
                for (int i = 0; i < temp.Length; i++)
                {
                    Tip_Fields[i] = int.Parse(temp[i]);
                }
            }
            Tip_Summary = arr[14];
            if (!String.IsNullOrEmpty(arr[15]))
            {
                string[] temp = arr[15].Split(new char[] { '\'' });
                Tip_Info = new string[temp.Length];
                for (int i = 0; i < temp.Length; i++)
                {
                    Tip_Info[i] = temp[i];
                }
            }
            Other = arr[16];
        }

        public static BuildOperateConfig[] ToArray(string csvText)
        {
            //要约定读取4行(不包含首行，只把前4行当做注释行)
            csvText = csvText.Trim();
            string[] rows = csvText.Split(new char[] { '\n' });
            BuildOperateConfig[] configs = new BuildOperateConfig[rows.Length - 4];
            for (int row = 0; row < configs.Length; row++)
            {
                configs[row] = new BuildOperateConfig(rows[row + 4]);
            }
            return configs;
        }

        public static Dictionary<TowerType,BuildOperateConfig> ToDict(string csvText)
        {
            //要约定读取4行(不包含首行，只把前4行当做注释行)
            csvText = csvText.Trim();
            string[] rows = csvText.Split(new char[] { '\n' });
            var result = new Dictionary<TowerType, BuildOperateConfig>();
            for (int row = 4; row < rows.Length; row++)
            {
                BuildOperateConfig config = new BuildOperateConfig(rows[row]);
                // Only one operation per origin tower type fits in this dictionary. A second line
                // with the same Origin_TowerType makes Dictionary.Add throw, while ToArray keeps
                // every line.
                result.Add(config.Origin_TowerType, config);
            }
            return result;
        }



    }
}
