// Stand-in for the SimpleLocalization plug-in: Read loads a CSV data file (a Key column, then one
// column a language) from Resources/ beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Assets.SimpleLocalization
{
    public static class LocalizationManager
    {
        private static readonly Dictionary<string, Dictionary<string, string>> dictionary = new Dictionary<string, Dictionary<string, string>>();

        public static string Language { get; set; } = "English";

        public static void Read(string path)
        {
            dictionary.Clear();
            string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".csv"));
            string[] languages = Split(lines[0]);
            for (int i = 1; i < languages.Length; i++)
                dictionary[languages[i]] = new Dictionary<string, string>();
            for (int row = 1; row < lines.Length; row++)
            {
                string[] cells = Split(lines[row]);
                for (int i = 1; i < languages.Length && i < cells.Length; i++)
                    dictionary[languages[i]][cells[0]] = cells[i];
            }
        }

        private static string[] Split(string line)
        {
            var cells = new List<string>();
            foreach (Match m in Regex.Matches(line, "(?:^|,)(?:\"((?:[^\"]|\"\")*)\"|([^,]*))"))
                cells.Add(m.Groups[1].Success ? m.Groups[1].Value.Replace("\"\"", "\"") : m.Groups[2].Value);
            return cells.ToArray();
        }

        public static string Localize(string key, params object[] args) =>
            string.Format(dictionary[Language][key], args);
    }
}
