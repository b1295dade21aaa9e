using System.Collections.Generic;
using UnityEngine;

namespace Worlds.GameMap
{
    /// <summary>
    /// This class stores a talent's variables.
    /// </summary>
    [System.Serializable]
    public class TalentConfig
    {
        // All of the talent's variables
        public int ID;
        public int Index;
        public int Stars;
        public string Name;
        public string Detail;
        public string Icon;
        public string DisIcon;
        public string[] Data;

        /// <summary>
        /// The contructor for the class.
        /// </summary>
        /// <param name="text">One comma separated line of the table.</param>
        public TalentConfig(string text)
        {
            // Trimming removes the '\r' that Split('\n') leaves on Windows line endings.
            text = text.Trim();
            var arrs = text.Split(',');
            // Empty numeric cells leave the field at 0 instead of throwing; a line with fewer than
            // eight columns throws.
            if (!string.IsNullOrEmpty(arrs[0])) this.ID = int.Parse(arrs[0]);
            if (!string.IsNullOrEmpty(arrs[1])) this.Index = int.Parse(arrs[1]);
            if (!string.IsNullOrEmpty(arrs[2])) this.Stars = int.Parse(arrs[2]);
            this.Name = arrs[3];
            this.Detail = arrs[4];
            this.Icon = arrs[5];
            this.DisIcon = arrs[6];
            if (!string.IsNullOrEmpty(arrs[7]))
            {
                // Multiple buff entries in the data column are separated by single quotes because
                // commas already split the columns.
                var _data = arrs[7].Split('\'');
                this.Data = new string[_data.Length];
                for (int i = 0; i < _data.Length; i++)
                {
                    this.Data[i] = _data[i];
                }
            }
        }

        /// <summary>
        /// Converts a csv text into a TalentConfig array.
        /// </summary>
        /// <param name="csvText">The csv text, with four header lines at the top.</param>
        /// <returns>Returns an array of TalentConfigs, sorted by the order they appear in the text.</returns>
        public static TalentConfig[] ToArray(string csvText)
        {
            csvText = csvText.Trim();
            

            // Count the number of valid lines in the document.
            var strs = csvText.Split('\n');
            // The first four lines are headers; a text with fewer than four lines gives a negative
            // length and throws.
            var length = strs.Length - 4;
            // Create an item array to store the incoming items.
            var items = new TalentConfig[length];

            // Actually read in the items.
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = new TalentConfig(strs[i+4]);
            }
            // Return the items.
            return items;
        }

        public static Dictionary<int,TalentConfig> ToDict(string csvText)
        {
            csvText = csvText.Trim();
            
            var strs = csvText.Split('\n');
            var dict = new Dictionary<int,TalentConfig>();

            // Actually read in the items.
            for (int i = 4; i < strs.Length; i++)
            {
                var item = new TalentConfig(strs[i]);
                // Add throws on a duplicate ID, and every level of one talent shares an ID, so
                // this only works for a table with one row per ID.
                dict.Add(item.ID, item);
            }
            // Return the items.
            return dict;
        }
    }
}
