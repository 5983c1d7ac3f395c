// Stand-in for Simple Localization (Assets.SimpleLocalization): LocalizationManager (see README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Assets.SimpleLocalization
{
    // The table: every *.csv under <streamingAssets>/Localization; first row "Key,<Language>,...", then one key a row.
    public static class LocalizationManager
    {
        public static event Action LocalizationChanged;
        public static readonly Dictionary<string, Dictionary<string, string>> Dictionary = new Dictionary<string, Dictionary<string, string>>();
        static string language = "English";
        static bool read;

        static LocalizationManager() => Host.Resetting += () =>
        {
            Dictionary.Clear();
            read = false;
            language = "English";
            LocalizationChanged = null;
        };

        public static string Language
        {
            get => language;
            set
            {
                language = value;
                LocalizationChanged?.Invoke();
            }
        }

        public static void Read(string path = "Localization")
        {
            Dictionary.Clear();
            read = true;
            // Reads *.csv files from disk under Application.streamingAssetsPath, whereas Simple
            // Localization loads its sheets as TextAssets through Resources.
            string folder = Path.Combine(Application.streamingAssetsPath, path);
            if (!Directory.Exists(folder)) return;
            string[] files = Directory.GetFiles(folder, "*.csv");
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                List<List<string>> rows = ParseCsv(File.ReadAllText(file));
                if (rows.Count == 0) continue;
                List<string> header = rows[0];
                for (int c = 1; c < header.Count; c++)
                    if (!Dictionary.ContainsKey(header[c])) Dictionary[header[c]] = new Dictionary<string, string>();
                for (int r = 1; r < rows.Count; r++)
                {
                    List<string> row = rows[r];
                    if (row.Count == 0 || row[0].Length == 0) continue;
                    for (int c = 1; c < header.Count && c < row.Count; c++) Dictionary[header[c]][row[0]] = row[c];
                }
            }
        }

        public static string Localize(string localizationKey)
        {
            if (!read) Read();
            if (localizationKey != null && Dictionary.TryGetValue(language, out Dictionary<string, string> table) && table.TryGetValue(localizationKey, out string text))
                return text;
            return localizationKey;
        }

        static List<List<string>> ParseCsv(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var cell = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (quoted)
                {
                    if (ch != '"') cell.Append(ch);
                    else if (i + 1 < text.Length && text[i + 1] == '"') cell.Append(text[++i]);
                    else quoted = false;
                }
                else if (ch == '"') quoted = true;
                else if (ch == ',') { row.Add(cell.ToString()); cell.Clear(); }
                else if (ch == '\n' || ch == '\r')
                {
                    if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    row.Add(cell.ToString());
                    cell.Clear();
                    rows.Add(row);
                    row = new List<string>();
                }
                else cell.Append(ch);
            }
            if (cell.Length > 0 || row.Count > 0)
            {
                row.Add(cell.ToString());
                rows.Add(row);
            }
            return rows;
        }
    }
}
