// Stand-in of the Unity engine: player preferences, kept in memory and saved to a file in persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;

        /// <summary>
        /// Kept as a text file in persistentDataPath, where Unity keeps player preferences outside
        /// it, in the registry on Windows and a plist on macOS.
        /// </summary>
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        // Read from the file on first use (and again when the host points persistentDataPath elsewhere).
        static Dictionary<string, object> Values
        {
            get
            {
                string path = FilePath;
                if (values != null && path == loadedFrom) return values;
                values = new Dictionary<string, object>();
                loadedFrom = path;
                if (File.Exists(path))
                {
                    foreach (string line in File.ReadAllLines(path))
                    {
                        string[] parts = line.Split('\t');
                        if (parts.Length != 3) continue;
                        string value = Unescape(parts[2]);
                        values[Unescape(parts[1])] = parts[0] == "i" ? int.Parse(value, CultureInfo.InvariantCulture)
                            : parts[0] == "f" ? float.Parse(value, CultureInfo.InvariantCulture) : value;
                    }
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }

        // One line a key: type (i, f or s), key and value, tab-separated, with \ tab and line breaks escaped.
        public static void Save()
        {
            // Nothing reaches the file unless Save is called, whereas Unity also writes the
            // preferences to disk when the application quits.
            File.WriteAllLines(FilePath, Values.Select(p =>
                (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" + Escape(p.Key) + "\t"
                + Escape(string.Format(CultureInfo.InvariantCulture, "{0}", p.Value))));
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        static string Unescape(string s)
        {
            var result = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    c = s[++i];
                    c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
                }
                result.Append(c);
            }
            return result.ToString();
        }
    }
}
