// Stand-in for the Unity engine's PlayerPrefs: kept in a JSON file, written on every change, so
// that the next start finds them. The file is $PLAYERPREFS_FILE, or else
// ~/.local/share/monster-lab/playerprefs.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private static Dictionary<string, JsonElement> values;
        private static string file;

        internal static string FilePath
        {
            get
            {
                string configured = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
                return !string.IsNullOrEmpty(configured) ? configured
                    : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "monster-lab", "playerprefs.json");
            }
        }

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null || file != FilePath)
                {
                    file = FilePath;
                    values = File.Exists(file)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file))
                        : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue;

        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;

        public static void SetInt(string key, int value) => Set(key, JsonSerializer.SerializeToElement(value, options));

        public static void SetString(string key, string value) => Set(key, JsonSerializer.SerializeToElement(value, options));

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
            {
                Save();
            }
        }

        private static void Set(string key, JsonElement value)
        {
            Values[key] = value;
            Save();
        }

        public static void Save()
        {
            string directory = Path.GetDirectoryName(Path.GetFullPath(FilePath));
            Directory.CreateDirectory(directory);
            var sorted = Values.OrderBy(p => p.Key, StringComparer.Ordinal).ToDictionary(p => p.Key, p => p.Value);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(sorted, options));
        }

        /// <summary>Every key with its value, in key order, for the player's "prefs" command.</summary>
        internal static IEnumerable<string> Lines() =>
            Values.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + " = " + JsonSerializer.Serialize(p.Value, options));

        /// <summary>Forgets what was read, so that the file is read again.</summary>
        internal static void Reload() => values = null;
    }
}
