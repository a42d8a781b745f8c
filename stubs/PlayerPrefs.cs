// 替身：Unity 引擎 PlayerPrefs 的替身。存档保存在工作目录下的纯文本文件 PlayerPrefs.txt 中，
// 每行“类型 键 值”，首次读写时载入，Save 时写回，使进度在重启后保留。
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string FilePath = "PlayerPrefs.txt";
        static Dictionary<string, object> values;

        static Dictionary<string, object> Values()
        {
            if (values != null) return values;
            values = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return values;
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] parts = line.Split(' ', 3);
                if (parts.Length < 3) continue;
                if (parts[0] == "i") values[parts[1]] = int.Parse(parts[2]);
                else values[parts[1]] = parts[2];
            }
            return values;
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Values().TryGetValue(key, out object value) && value is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values()[key] = value;
        }

        public static string GetString(string key, string defaultValue)
        {
            return Values().TryGetValue(key, out object value) && value is string s ? s : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values()[key] = value;
        }

        public static void DeleteAll()
        {
            Values().Clear();
        }

        /// <summary>
        /// Nothing reaches the file unless Save is called, unlike Unity, which also writes
        /// preferences when the application quits.
        /// </summary>
        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> pair in Values())
            {
                lines.Add((pair.Value is int ? "i " : "s ") + pair.Key + " " + pair.Value);
            }
            File.WriteAllLines(FilePath, lines);
        }
    }
}
