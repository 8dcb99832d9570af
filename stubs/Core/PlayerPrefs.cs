// Stand-in for UnityEngine.PlayerPrefs (Unity engine): values kept in PlayerPrefs.json under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
        }

        static Store s_Store;
        static string s_Path;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        // Read once per file path (the path follows PERSISTENT_DATA_PATH).
        static Store Data
        {
            get
            {
                string path = FilePath;
                if (s_Store != null && path == s_Path) return s_Store;
                s_Path = path;
                s_Store = null;
                try { if (File.Exists(path)) s_Store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(path)); }
                catch (JsonException) { }
                return s_Store ??= new Store();
            }
        }

        static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(s_Path));
            File.WriteAllText(s_Path, JsonConvert.SerializeObject(s_Store));
        }

        public static int GetInt(string key, int defaultValue = 0) => Data.ints.TryGetValue(key, out int v) ? v : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) => Data.floats.TryGetValue(key, out float v) ? v : defaultValue;

        public static void SetInt(string key, int value)
        {
            Data.ints[key] = value;
            s_Store.floats.Remove(key);
            // Each Set writes the file at once. Unity keeps changes in memory and writes them to
            // disk on PlayerPrefs.Save or when the application quits.
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            Data.floats[key] = value;
            s_Store.ints.Remove(key);
            Save();
        }

        // StandIn.Reset: read the file again on next use.
        internal static void Reload() => s_Store = null;
    }
}
