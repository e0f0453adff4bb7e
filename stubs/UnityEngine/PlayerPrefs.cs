// Stand-in for the Unity engine: PlayerPrefs, kept in the file playerprefs.json under Application.persistentDataPath.
// Written by Save() and when the process exits.
using System;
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
        static string loadedFrom;
        static bool dirty;
        static readonly object gate = new object();

        /// <summary>
        /// Unity keeps prefs in a per-platform store that does not depend on persistentDataPath;
        /// here, changing that path makes the next access drop the loaded values and read the file
        /// at the new path.
        /// </summary>
        static string filePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Store data
        {
            get
            {
                string path = filePath;
                if (store == null || loadedFrom != path)
                {
                    store = null;
                    if (File.Exists(path))
                    {
                        try { store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path)); }
                        catch (Exception e) { Debug.LogWarning("PlayerPrefs: unreadable " + path + ": " + e.Message); }
                    }
                    if (store == null) store = new Store();
                    if (loadedFrom == null) AppDomain.CurrentDomain.ProcessExit += (s, e) => { if (dirty) Save(); };
                    loadedFrom = path;
                    dirty = false;
                }
                return store;
            }
        }

        static void removeOthers(Store d, string key)
        {
            d.ints.Remove(key);
            d.floats.Remove(key);
            d.strings.Remove(key);
        }

        public static void SetInt(string key, int value) { lock (gate) { var d = data; removeOthers(d, key); d.ints[key] = value; dirty = true; } }
        public static void SetFloat(string key, float value) { lock (gate) { var d = data; removeOthers(d, key); d.floats[key] = value; dirty = true; } }
        public static void SetString(string key, string value) { lock (gate) { var d = data; removeOthers(d, key); d.strings[key] = value ?? ""; dirty = true; } }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { lock (gate) { int v; return data.ints.TryGetValue(key, out v) ? v : defaultValue; } }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { lock (gate) { float v; return data.floats.TryGetValue(key, out v) ? v : defaultValue; } }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { lock (gate) { string v; return data.strings.TryGetValue(key, out v) ? v : defaultValue; } }

        public static bool HasKey(string key)
        {
            lock (gate) { var d = data; return d.ints.ContainsKey(key) || d.floats.ContainsKey(key) || d.strings.ContainsKey(key); }
        }

        public static void DeleteKey(string key) { lock (gate) { removeOthers(data, key); dirty = true; } }

        public static void DeleteAll() { lock (gate) { store = new Store(); loadedFrom = filePath; dirty = true; } }

        public static void Save()
        {
            lock (gate)
            {
                var d = data;
                string path = filePath;
                string tmp = path + ".tmp";
                File.WriteAllText(tmp, JsonSerializer.Serialize(d));
                File.Move(tmp, path, true);
                dirty = false;
            }
        }
    }
}
