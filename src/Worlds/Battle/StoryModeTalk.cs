/*
 * Parses comma-separated talk rows of id, text, duration and point name. Both table readers skip
 * the first four lines as header rows.
 */
using EVLARO.Core;
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle
{
    [System.Serializable]
    public class StoryModeTalk
    {
        public int LanguageId;
        public string Text;
        public float Time;
        public string Point;

        /// <summary>
        /// A row needs at least four fields, and a comma inside the text shifts the later fields.
        /// '3,Hello,2.5,Head' gives LanguageId 3, Text Hello, Time 2.5 and Point Head. An empty id
        /// or time leaves 0. Trim also removes the '\r' left after splitting CRLF text on '\n'.
        /// </summary>
        public StoryModeTalk(string text)
        {
            text = text.Trim();
            
            string[] texts =  text.Split(',');
            if(!string.IsNullOrEmpty(texts[0]))
                LanguageId = int.Parse(texts[0]);
            Text = texts[1];
            if (!string.IsNullOrEmpty(texts[2]))
                Time = ScriptTextHelper.Parse_float(texts[2]);
            Point = texts[3];
        }

        public static StoryModeTalk[] ToArray(string csvText)
        {
            csvText = csvText.Trim();
            string[] recordsText = csvText.Split('\n');
            // A table of 10 lines gives 6 talks. Fewer than 4 lines makes the size negative, and
            // creating the array throws.
            StoryModeTalk[] rst = new StoryModeTalk[recordsText.Length - 4];
            for (int i = 0; i < rst.Length; i++)
            {
                rst[i] = new StoryModeTalk(recordsText[i + 4]);
            }
            return rst;
        }

        public static Dictionary<int,StoryModeTalk> ToDict(string csvText)
        {
            csvText = csvText.Trim();
            string[] recordsText = csvText.Split('\n');
            Dictionary<int , StoryModeTalk> rst = new Dictionary<int, StoryModeTalk>();
            for (int i = 4; i < recordsText.Length; i++)
            {
                StoryModeTalk talk = new StoryModeTalk(recordsText[i]);
                // Add throws when a LanguageId repeats.
                rst.Add(talk.LanguageId , talk);
            }
            return rst;
        }
    }
}
