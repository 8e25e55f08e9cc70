// Stand-in for the Unity engine: PlayerPrefs, typed keys in memory that Save writes to a file and
// the engine's start reads back. The file is named by the environment variable UNITY_PLAYERPREFS
// (by default ~/.config/unity3d/PlayerPrefs.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {

    public static class PlayerPrefs {
        sealed class Store {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store _store = new Store();

        internal static string FilePath {
            get {
                return Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity3d", "PlayerPrefs.json");
            }
        }

        internal static void Load() {
            _store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
        }

        public static void Save() {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(_store));
        }

        // A key holds one type at a time.
        static void Set<T>(Dictionary<string, T> values, string key, T value) {
            DeleteKey(key);
            values[key] = value;
        }

        static T Get<T>(Dictionary<string, T> values, string key, T defaultValue) {
            return values.TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(_store.ints, key, value); }
        public static void SetFloat(string key, float value) { Set(_store.floats, key, value); }
        public static void SetString(string key, string value) { Set(_store.strings, key, value ?? ""); }

        public static int GetInt(string key, int defaultValue = 0) { return Get(_store.ints, key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(_store.floats, key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(_store.strings, key, defaultValue); }

        public static bool HasKey(string key) {
            return _store.ints.ContainsKey(key) || _store.floats.ContainsKey(key) || _store.strings.ContainsKey(key);
        }

        public static void DeleteKey(string key) {
            _store.ints.Remove(key);
            _store.floats.Remove(key);
            _store.strings.Remove(key);
        }

        public static void DeleteAll() { _store = new Store(); }
    }
}
