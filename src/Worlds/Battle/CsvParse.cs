/*
 * Reads one CSV data row by column name and converts cells to numbers, vectors, enums and lists.
 * ToStringList splits raw text into non-blank rows of comma-separated cells. A caller then passes
 * a row number, that row's cells and the header cells to Init, which must run before any Parse
 * method because GetCol and ParseToString read Header and Data. Every typed parser goes through
 * ParseToString. Empty cells give 0, Vector2.zero, an empty list or null, and parse failures are
 * logged and return those same defaults.
 */
using EVLARO.Core;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Worlds.Battle
{
    public class CsvParse
    {
        /// <summary>
        /// Row number given to Init. It is used only in error messages.
        /// </summary>
        private int row;

        /// <summary>
        /// 数据行
        /// </summary>
        public string[] Data { get; private set; }

        /// <summary>
        /// 表头
        /// </summary>
        public string[] Header { get; private set; }

        public CsvParse()
        {

        }


        /// <summary>
        /// Keeps every non-blank line, header lines included. Each line is trimmed, which also
        /// drops carriage returns from Windows line endings. Cells are split on commas with no
        /// quoting, so a cell cannot contain a comma.
        /// </summary>
        public static List<string[]> ToStringList(string csvText)
        {
            csvText = csvText.Trim();
            string[] rows = csvText.Split(new char[] { '\n' });
            List<string[]> result = new List<string[]>();

            for (int i = 0; i < rows.Length; i++)
            {
                if (!string.IsNullOrEmpty(rows[i].Trim()))
                {
                    result.Add(rows[i].Trim().Split(new char[] { ',' }));//不需要读取4行
                }
            }
            return result;
        }

        /// <summary>
        /// Header and Data are kept by reference, so changing the caller's arrays later changes
        /// what this row reads.
        /// </summary>
        public virtual void Init(int i,string[] data,string[] header)
        {
            row = i;
            Data = data;
            Header = header;
        }

        /// <summary>
        /// Compares names case-insensitively by lowering both sides, so "HP" matches a header "hp".
        /// Returns the first match, or -1 when no header cell matches.
        /// </summary>
        private int GetCol(string colName)
        {
            int i = 0;
            foreach (var h in Header)
            {
                if (h.ToLower() == colName.ToLower())
                {
                    return i;
                }
                i++;
            }
            return -1;
        }

        public string ParseToString(string colName)
        {
            int i = GetCol(colName);
            // A missing column is logged, then -1 passes to ParseToString(int), which returns an
            // empty string. Callers therefore get their empty-cell default rather than an
            // exception, and a row shorter than the header reads its trailing columns the same
            // way.
            if (i==-1)
            {
                UnityEngine.Debug.LogError("配置表中无" + colName + "列");
            }
            return ParseToString(i);
        }

        public string ParseToString(int col)
        {
            if (col<0 || col>=Data.Length)
            {

                return "";
            }

            return Data[col].Trim();
        }

        public int ParseToInt(string col)
        {
            var str = ParseToString(col);
            // Cells that fail int.Parse, such as "1.5" or "abc", are logged with the row number
            // and column name and read as 0.
            try
            {
                if (string.IsNullOrWhiteSpace(str))
                {
                    return 0;
                }
                return int.Parse(str);
            }
            catch (Exception e)
            {
                Debug.LogError($"[ParseToInt]解析第{row}行，{col}列数据[{str}]失败.{e}");
                return 0;
            }

        }

        public float ParseToFloat(string col)
        {
            var str = ParseToString(col);
            try
            {
                if (string.IsNullOrWhiteSpace(str))
                {
                    return 0;
                }
                return ScriptTextHelper.Parse_float(str);
            }
            catch (Exception e)
            {
                Debug.LogError($"[ParseToFloat]解析第{row}行，{col}列数据[{str}]失败.{e}");
                return 0;
            }
        }


        public Vector2 ParseToVector2(string col)
        {

            var str = ParseToString(col);
            try
            {
                if (string.IsNullOrWhiteSpace(str))
                {
                    return Vector2.zero;
                }

                // Vector cells use a backslash between the two numbers, unlike the apostrophe in
                // list cells, so "1.5\2" gives (1.5, 2). A cell with no backslash throws on
                // strs[1] and is logged, and the method returns Vector2.zero.
                string[] strs = str.Split(new char[] { '\\' });
                return new Vector2(ScriptTextHelper.Parse_float(strs[0]), ScriptTextHelper.Parse_float(strs[1]));
            }
            catch (Exception e)
            {
                Debug.LogError($"[ParseToFloat]解析第{row}行，{col}列数据[{str}]失败.{e}");
                return Vector2.zero;
            }
        }

        public List<int> ParseToEnumList<T>(string col)
        {
            var result = new List<int>();


            var str = ParseToString(col);
            try
            {
                if (string.IsNullOrWhiteSpace(str))
                {
                    return result;
                }

                // Values that EnumHelper.ContainsValue rejects for T are dropped without logging.
                // A non-numeric part throws and ends the loop, so "1'x'3" logs an error and
                // returns only [1].
                string[] strs = str.Split(new char[] { '\'' });
                foreach (var item in strs)
                {
                    var type = int.Parse(item);
                    if (EnumHelper.ContainsValue<T>(type))
                    {
                        result.Add(type);
                    }
                }
                return result;
            }
            catch (Exception e)
            {
              Debug.LogError($"[ParseToEnumList]解析第{row}行，{col}列数据[{str}]失败.{e}");
                return result;
            }
        }

        public List<int> ParseToIntList(string col)
        {
            var result = new List<int>();

            var str = ParseToString(col);
            try
            {
                if (string.IsNullOrWhiteSpace(str))
                {
                    return result;
                }

                // When a part is bad, the items parsed before it are kept: "4'5'x" returns [4, 5]
                // after logging.
                string[] strs = str.Split(new char[] { '\'' });
                foreach (var item in strs)
                {
                    result.Add(int.Parse(item));
                }
                return result;
            }
            catch (Exception e)
            {
                Debug.LogError($"[ParseToIntList]解析第{row}行，{col}列数据[{str}]失败.{e}");
                return result;
            }
        }

        public List<float> ParseToFloatList(string col)
        {
            var result = new List<float>();

            var str = ParseToString(col);
            try
            {
                if (string.IsNullOrWhiteSpace(str))
                {
                    return result;
                }

                string[] strs = str.Split(new char[] { '\'' });
                foreach (var item in strs)
                {
                    result.Add(ScriptTextHelper.Parse_float(item));
                }
                return result;
            }
            catch (Exception e)
            {
                Debug.LogError($"[ParseToFloatList]解析第{row}行，{col}列数据[{str}]失败.{e}");
                return result;
            }
        }

        public List<string> ParseToStringList(string col)
        {
            var result = new List<string>();

            var str = ParseToString(col);
            try
            {
                if (string.IsNullOrWhiteSpace(str))
                {
                    return result;
                }

                string[] strs = str.Split(new char[] { '\'' });
                foreach (var item in strs)
                {
                    result.Add(item);
                }
                return result;
            }
            catch (Exception e)
            {
                Debug.LogError($"[ParseToStringList]解析第{row}行，{col}列数据[{str}]失败.{e}");
                return result;
            }
        }
        /// <summary>
        /// 解析为枚举数组
        /// 如"1'2'3" int[] = {1,2,3}  TowerType = {TowerType.CrossBow,TowerType.PearlCannonatory ,TowerType.Arsenal} 
        /// </summary>
        public T[] ParseToEnums<T>(string col) where T : Enum
        {
            var str = ParseToString(col);
            try
            {

                // Unlike the list parsers, an empty cell or a parse failure returns null, so
                // callers must check for null before using the array.
                if (string.IsNullOrWhiteSpace(str))
                {
                    return null;
                }

                string[] strs = str.Split(new char[] { '\'' });
                int len = strs.Length;
                T[] result = new T[len];
                for (int i = 0; i < len; i++)
                {
                    // Unboxing the boxed int as T works for enums whose underlying type is int.
                    // For other underlying types the cast throws, and the method logs and returns
                    // null.
                    object v = int.Parse(strs[i]);
                    result[i] = (T)v;
                }
                return result;
            }
            catch (Exception e)
            {
                Debug.LogError($"[ParseToEnums]解析第{row}行，{col}列数据[{str}]失败.{e}");
                return null;
            }
        }

    }
}
