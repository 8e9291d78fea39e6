// Stand-in for the Unity engine's PlayerPrefs: ints, floats and strings kept in one JSON file under the persistent data path.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals };

        /// <summary>
        /// With no persistent data path, values stay only in memory and Save writes nothing; Unity
        /// keeps them in its own per-platform store.
        /// </summary>
        static string FilePath { get { return Application.persistentDataPath == null ? null : Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Store S
        {
            get
            {
                if (store == null)
                    store = FilePath != null && File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath), options) : new Store();
                return store;
            }
        }

        public static bool HasKey(string key) { return S.ints.ContainsKey(key) || S.floats.ContainsKey(key) || S.strings.ContainsKey(key); }
        public static void DeleteKey(string key) { S.ints.Remove(key); S.floats.Remove(key); S.strings.Remove(key); }
        public static void DeleteAll() { store = new Store(); }

        public static void SetInt(string key, int value) { DeleteKey(key); S.ints[key] = value; }
        public static void SetFloat(string key, float value) { DeleteKey(key); S.floats[key] = value; }
        public static void SetString(string key, string value) { DeleteKey(key); S.strings[key] = value; }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { int v; return S.ints.TryGetValue(key, out v) ? v : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { float v; return S.floats.TryGetValue(key, out v) ? v : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { string v; return S.strings.TryGetValue(key, out v) ? v : defaultValue; }

        public static void Save()
        {
            if (store == null || FilePath == null) return;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(store, options));
        }

        internal static void Reset() { Save(); store = null; }
    }
}
