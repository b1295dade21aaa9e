using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Worlds.GameMap;

namespace EVLARO.Core
{
    /// <summary>
    /// The language table: one row per text key, one column per language. Row 0 names the
    /// columns (key column first, then each language); every later row is a key and its texts.
    /// Language index 0 is the first language column.
    /// </summary>
    public static class MultiLanguage
    {
        /// <summary>
        /// Addressables key of the table (Assets/EVLARO/MultiLanguage.csv).
        /// </summary>
        public const string ConfigKey = "EVLARO/MultiLanguage";
        public const string FontKey = "EVLARO/MultiLanguangeFont.asset";

        private static readonly Dictionary<string, string[]> _texts = new Dictionary<string, string[]>();
        private static string[] _names = Array.Empty<string>();
        private static MultiLanguangeFont _fonts;

        /// <summary>
        /// Raised after SetLanguage changes the language.
        /// </summary>
        public static event Action OnLanguageChanged;

        public static int LanguageIndex { get; private set; }

        /// <summary>
        /// Reads the table, blocking until it is loaded.
        /// </summary>
        public static void InitConfig()
        {
            TextAsset asset = Addressables.LoadAssetAsync<TextAsset>(ConfigKey).WaitForCompletion();
            string[,] table = CsvHelper.Parse2(asset.text);
            int rows = table.GetLength(0);
            int columns = table.GetLength(1);
            _texts.Clear();
            _names = new string[rows > 0 ? columns : 0];
            for (int col = 0; col < _names.Length; col++)
            {
                _names[col] = table[0, col].Trim();
            }
            for (int row = 1; row < rows; row++)
            {
                string key = table[row, 0].Trim();
                if (key.Length == 0)
                {
                    continue;
                }
                string[] texts = new string[columns - 1];
                for (int col = 1; col < columns; col++)
                {
                    // A written "\n" is a line break.
                    texts[col - 1] = table[row, col].Replace("\\n", "\n");
                }
                _texts[key] = texts;
            }
        }

        /// <summary>
        /// Column names of the table's first row: the key column's, then each language's.
        /// </summary>
        public static IReadOnlyList<string> GetLanguageNames()
        {
            return _names;
        }

        /// <summary>
        /// Switches the language (also in the loaded save) and tells the listeners.
        /// </summary>
        public static void SetLanguage(int index)
        {
            int changed = LanguageIndex;
            LanguageIndex = index;
            if (GameRecordDatas.RecordDatas != null)
            {
                GameRecordDatas.RecordDatas.LanguageIndex = index;
            }
            if (changed != index)
            {
                OnLanguageChanged?.Invoke();
            }
        }

        /// <summary>
        /// The key's text in the current language; a key not in the table, or with no text in
        /// this language, gives the key itself.
        /// </summary>
        public static string ToCL(this string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return key ?? string.Empty;
            }
            if (_texts.TryGetValue(key.Trim(), out string[] texts)
                && LanguageIndex >= 0 && LanguageIndex < texts.Length
                && !string.IsNullOrEmpty(texts[LanguageIndex]))
            {
                return texts[LanguageIndex];
            }
            return key;
        }

        public static string ToCL(this int key)
        {
            return ToCL(key.ToString());
        }

        public static string GetLanguageText(this string key)
        {
            return ToCL(key);
        }

        public static string GetLanguageText(this int key)
        {
            return ToCL(key.ToString());
        }

        /// <summary>
        /// The current language's font from the MultiLanguangeFont asset; null when it has none.
        /// </summary>
        public static Font GetMultiLanguangeFont()
        {
            if (_fonts == null)
            {
                _fonts = Addressables.LoadAssetAsync<MultiLanguangeFont>(FontKey).WaitForCompletion();
            }
            if (_fonts == null || _fonts.Fonts == null || LanguageIndex < 0 || LanguageIndex >= _fonts.Fonts.Length)
            {
                return null;
            }
            return _fonts.Fonts[LanguageIndex];
        }
    }

    /// <summary>
    /// Language-table keys that code names.
    /// </summary>
    public enum MultiLanguageKeyID
    {
        HeroHall_Select = 4101,
        HeroHall_Unlock = 4102,
        HeroHall_Dead1 = 4103,
        HeroHall_Dead2 = 4104,
        HeroHall_Dead3 = 4105,
        HeroHall_Dead4 = 4106,
    }

    /// <summary>
    /// Language-table keys of whole sentences; the value is the key.
    /// </summary>
    public enum MultiSentence
    {
        ID_4025 = 4025,
    }
}
