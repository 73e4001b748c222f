// Stand-in for the game engine's saved settings (UnityEngine): PlayerPrefs kept in a file named by PLAYER_PREFS.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    // One line a key: a type letter (i, f or s), the key and the value, tab-separated and URI-escaped.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Get(key, defaultValue);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return Get(key, defaultValue);
        }

        public static string GetString(string key, string defaultValue)
        {
            return Get(key, defaultValue);
        }

        static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PLAYER_PREFS");
                return string.IsNullOrEmpty(path) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".carparking.prefs") : path;
            }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    Reload();
                }
                return values;
            }
        }

        public static void Reload()
        {
            values = new Dictionary<string, object>();
            string[] lines = File.Exists(FilePath) ? File.ReadAllLines(FilePath) : new string[0];
            foreach (string line in lines)
            {
                string[] parts = line.Split('\t');
                string text = parts.Length == 3 ? Uri.UnescapeDataString(parts[2]) : null;
                if (text != null)
                {
                    values[Uri.UnescapeDataString(parts[1])] = parts[0] == "i" ? int.Parse(text, CultureInfo.InvariantCulture) : (parts[0] == "f" ? (object)float.Parse(text, CultureInfo.InvariantCulture) : text);
                }
            }
        }

        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in Values)
            {
                string type = pair.Value is int ? "i" : (pair.Value is float ? "f" : "s");
                string text = pair.Value is float ? ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                sb.Append(type + "\t" + Uri.EscapeDataString(pair.Key) + "\t" + Uri.EscapeDataString(text) + "\n");
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllText(FilePath, sb.ToString());
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
            // Every Set rewrites the whole file at once, unlike the engine, which keeps changes in
            // memory until Save is called or the application quits.
            Save();
        }

        static T Get<T>(string key, T defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
        }
    }
}
