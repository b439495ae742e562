// Stand-in for the engine's PlayerPrefs: the values are kept in one JSON file, whose path the
// host or a test sets (FilePath); Save writes it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
        static Dictionary<string, JsonElement> values;

        /// <summary>The file that holds the values (the host's setting); setting it reloads them.</summary>
        public static string FilePath
        {
            get { return path; }
            set { path = value; values = null; }
        }

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(path)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path))
                        : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            // Numbers carry no int or float type here, so after SetFloat 2 a GetInt on that key
            // gives 2, where Unity returns the default.
            return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }

        public static void SetInt(string key, int value) { Values[key] = JsonSerializer.SerializeToElement(value); }

        public static void SetFloat(string key, float value) { Values[key] = JsonSerializer.SerializeToElement(value); }

        public static void SetString(string key, string value) { Values[key] = JsonSerializer.SerializeToElement(value); }

        /// <summary>
        /// Nothing reaches the file unless Save is called, unlike Unity, which also saves on quit.
        /// </summary>
        public static void Save()
        {
            File.WriteAllText(path, JsonSerializer.Serialize(Values));
        }
    }
}
