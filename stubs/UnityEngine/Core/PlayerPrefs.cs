// Stand-in for Unity's UnityEngine.PlayerPrefs (headless): key/value settings kept in a JSON file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class PlayerPrefsException : Exception
    {
        public PlayerPrefsException(string error) : base(error) { }
    }

    public static class PlayerPrefs
    {
        private static readonly object s_Lock = new object();
        private static Dictionary<string, Entry> s_Values;
        private static string s_LoadedFrom;

        private sealed class Entry
        {
            public string Kind { get; set; }
            public string Value { get; set; }
        }

        /// <summary>
        /// FilePath, like ResetState, is a member of this stub only; Unity's PlayerPrefs has
        /// neither.
        /// </summary>
        public static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        public static void SetInt(string key, int value) => Set(key, "int", value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, "string", value ?? "");

        public static int GetInt(string key) => GetInt(key, 0);

        public static int GetInt(string key, int defaultValue)
        {
            Entry e = Get(key);
            return e != null && e.Kind == "int" && int.TryParse(e.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : defaultValue;
        }

        public static float GetFloat(string key) => GetFloat(key, 0f);

        public static float GetFloat(string key, float defaultValue)
        {
            Entry e = Get(key);
            return e != null && e.Kind == "float" && float.TryParse(e.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : defaultValue;
        }

        public static string GetString(string key) => GetString(key, "");

        public static string GetString(string key, string defaultValue)
        {
            Entry e = Get(key);
            return e != null && e.Kind == "string" ? e.Value : defaultValue;
        }

        public static bool HasKey(string key)
        {
            lock (s_Lock)
            {
                return Values().ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (s_Lock)
            {
                if (Values().Remove(key)) Write();
            }
        }

        public static void DeleteAll()
        {
            lock (s_Lock)
            {
                Values().Clear();
                Write();
            }
        }

        public static void Save()
        {
            lock (s_Lock)
            {
                Values();
                Write();
            }
        }

        internal static void ResetState()
        {
            lock (s_Lock)
            {
                s_Values = null;
                s_LoadedFrom = null;
            }
        }

        /// <summary>
        /// Each Set, DeleteKey and DeleteAll rewrites the whole file at once, whereas Unity keeps
        /// changes in memory until Save or application quit.
        /// </summary>
        private static void Set(string key, string kind, string value)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            lock (s_Lock)
            {
                Values()[key] = new Entry { Kind = kind, Value = value };
                Write();
            }
        }

        private static Entry Get(string key)
        {
            if (key == null) return null;
            lock (s_Lock)
            {
                return Values().TryGetValue(key, out Entry e) ? e : null;
            }
        }

        private static Dictionary<string, Entry> Values()
        {
            string path = FilePath;
            if (s_Values != null && s_LoadedFrom == path) return s_Values;
            s_LoadedFrom = path;
            s_Values = new Dictionary<string, Entry>();
            try
            {
                if (File.Exists(path))
                {
                    Dictionary<string, Entry> read = JsonSerializer.Deserialize<Dictionary<string, Entry>>(File.ReadAllText(path));
                    if (read != null) s_Values = read;
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message);
            }
            return s_Values;
        }

        private static void Write()
        {
            try
            {
                string path = s_LoadedFrom ?? FilePath;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                string tmp = path + ".tmp";
                File.WriteAllText(tmp, JsonSerializer.Serialize(s_Values, new JsonSerializerOptions { WriteIndented = true }));
                File.Move(tmp, path, true);
            }
            catch (Exception e)
            {
                throw new PlayerPrefsException("Could not save PlayerPrefs: " + e.Message);
            }
        }
    }
}
