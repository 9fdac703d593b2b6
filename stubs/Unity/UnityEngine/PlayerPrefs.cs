// Stand-in for the Unity engine: UnityEngine.PlayerPrefs, the player's saved settings: a dictionary read from and
// written to the file PlayerPrefs.json under Application.persistentDataPath (each change is written at once).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private class Saved
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        private static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions
        {
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
            WriteIndented = true
        };

        private static Dictionary<string, object> s_Values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        Saved saved = JsonSerializer.Deserialize<Saved>(File.ReadAllText(FilePath), s_Options);
                        foreach (KeyValuePair<string, int> p in saved.ints) s_Values[p.Key] = p.Value;
                        foreach (KeyValuePair<string, float> p in saved.floats) s_Values[p.Key] = p.Value;
                        foreach (KeyValuePair<string, string> p in saved.strings) s_Values[p.Key] = p.Value;
                    }
                }
                return s_Values;
            }
        }

        // Forgets what was read, so that the next use reads the file again (Engine.Reset).
        internal static void ClearCache()
        {
            s_Values = null;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            Saved saved = new Saved();
            foreach (KeyValuePair<string, object> p in Values)
            {
                if (p.Value is int) saved.ints[p.Key] = (int)p.Value;
                else if (p.Value is float) saved.floats[p.Key] = (float)p.Value;
                else saved.strings[p.Key] = (string)p.Value;
            }
            File.WriteAllText(FilePath, JsonSerializer.Serialize(saved, s_Options));
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            // Every Set here writes the file at once, so a change survives even without a Save
            // call; Unity keeps changes in memory until Save is called or the application quits.
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value ?? "";
            Save();
        }

        // A key of another type reads as the default, as in Unity.
        public static int GetInt(string key, int defaultValue = 0)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }
    }
}
