// Stand-in for Unity: UnityEngine.PlayerPrefs (kept in a JSON file in persistentDataPath).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Keeps ints, floats and strings in separate dictionaries, so a key lives in only one of them.
    /// Every Set, DeleteKey and DeleteAll call writes the whole file at once, whereas Unity writes
    /// to disk only on Save or when the application quits.
    /// </summary>
    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> Ints = new Dictionary<string, int>();
            public Dictionary<string, float> Floats = new Dictionary<string, float>();
            public Dictionary<string, string> Strings = new Dictionary<string, string>();
        }

        private static Store s_store = new Store();

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        /// <summary>Reads the file of the current persistentDataPath (frame driver reset).</summary>
        internal static void Load()
        {
            s_store = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) ?? new Store() : new Store();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(s_store, Formatting.Indented));
        }

        private static void Remove(string key)
        {
            s_store.Ints.Remove(key);
            s_store.Floats.Remove(key);
            s_store.Strings.Remove(key);
        }

        public static void SetInt(string key, int value)
        {
            Remove(key);
            s_store.Ints[key] = value;
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            Remove(key);
            s_store.Floats[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            Remove(key);
            s_store.Strings[key] = value;
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return s_store.Ints.TryGetValue(key, out int v) ? v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return s_store.Floats.TryGetValue(key, out float v) ? v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return s_store.Strings.TryGetValue(key, out string v) ? v : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return s_store.Ints.ContainsKey(key) || s_store.Floats.ContainsKey(key) || s_store.Strings.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            s_store = new Store();
            Save();
        }
    }
}
