// Stand-in for the Unity engine: UnityEngine.PlayerPrefs, the player's saved settings (a dictionary; saving to a file comes later).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

        public static bool HasKey(string key)
        {
            return s_Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            s_Values.Remove(key);
        }

        public static void DeleteAll()
        {
            s_Values.Clear();
        }

        public static void Save()
        {
        }

        public static void SetInt(string key, int value)
        {
            s_Values[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            s_Values[key] = value;
        }

        public static void SetString(string key, string value)
        {
            s_Values[key] = value;
        }

        // A key of another type reads as the default, as in Unity.
        public static int GetInt(string key, int defaultValue = 0)
        {
            object v;
            return s_Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            object v;
            return s_Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            object v;
            return s_Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }
    }
}
