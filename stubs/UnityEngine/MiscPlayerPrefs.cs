// Stand-in for the engine's PlayerPrefs: ints and strings in one JSON file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new();
            public Dictionary<string, string> strings { get; set; } = new();
        }

        static Store store;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");
        static Store S => store ??= File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();

        static void Set<T>(Dictionary<string, T> d, string key, T value)
        {
            DeleteKey(key);
            d[key] = value;
        }

        static T Get<T>(Dictionary<string, T> d, string key, T defaultValue) => d.TryGetValue(key, out var v) ? v : defaultValue;

        public static void SetInt(string key, int value) => Set(S.ints, key, value);
        public static int GetInt(string key, int defaultValue = 0) => Get(S.ints, key, defaultValue);
        public static void SetString(string key, string value) => Set(S.strings, key, value);
        public static string GetString(string key, string defaultValue = "") => Get(S.strings, key, defaultValue);
        public static bool HasKey(string key) => S.ints.ContainsKey(key) || S.strings.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            S.ints.Remove(key);
            S.strings.Remove(key);
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(S));
        }

        internal static void Unload() => store = null;
    }
}
