// Stand-in for UnityEngine.PlayerPrefs: kept in persistentDataPath/playerprefs.txt ("type\tkey\tvalue" lines).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;
        private static string _path;

        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null)
                {
                    Load();
                }
                return _values;
            }
        }

        internal static void DropCache() => _values = null;

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value);

        public static void SetFloat(string key, float value) => Set(key, value);

        public static void SetString(string key, string value) => Set(key, value ?? "");

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
            {
                Write();
            }
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Write();
        }

        public static void Save() => Write();

        private static void Set(string key, object value)
        {
            Values[key] = value;
            // Each Set, DeleteKey and DeleteAll rewrites the whole file at once, whereas Unity
            // keeps changes in memory and writes them on Save or on quitting.
            Write();
        }

        private static void Load()
        {
            _values = new Dictionary<string, object>();
            // Unity keeps PlayerPrefs in a platform store such as the registry or a plist, not in
            // this file under persistentDataPath.
            _path = Path.Combine(Application.persistentDataPath, "playerprefs.txt");
            if (!File.Exists(_path))
            {
                return;
            }
            foreach (var line in File.ReadAllLines(_path))
            {
                var parts = line.Split('\t');
                if (parts.Length != 3)
                {
                    continue;
                }
                string key = Unescape(parts[1]), value = Unescape(parts[2]);
                var inv = CultureInfo.InvariantCulture;
                switch (parts[0])
                {
                    case "int" when int.TryParse(value, NumberStyles.Integer, inv, out int i):
                        _values[key] = i;
                        break;
                    case "float" when float.TryParse(value, NumberStyles.Float, inv, out float f):
                        _values[key] = f;
                        break;
                    case "string":
                        _values[key] = value;
                        break;
                }
            }
        }

        private static void Write()
        {
            var sb = new StringBuilder();
            foreach (var pair in _values.OrderBy(p => p.Key, StringComparer.Ordinal))
            {
                string type = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
                string value = pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
            }
            File.WriteAllText(_path, sb.ToString());
        }

        private static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        private static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else
                {
                    sb.Append(s[i]);
                }
            }
            return sb.ToString();
        }
    }
}
