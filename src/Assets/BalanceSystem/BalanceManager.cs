/*
 * Loads a comma-separated car balance table on the first lookup and returns per-car values as text
 * or as float. The first row names the columns, and every other non-blank row is keyed by its
 * first cell. A missing car or key logs an error and returns an empty string, which the float
 * lookup turns into 0.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Assets.BalanceSystem
{
    /// <summary>
    /// Reads the car balance table shipped in StreamingAssets/CarsBalance.csv: a header row of
    /// keys, then one row per car name (as CarController.CarName and MainMenuController.CarNames
    /// give it). The table is read on first use; UpdateBalance is raised once it is loaded.
    /// </summary>
    public static class BalanceManager
    {
        public const string FileName = "CarsBalance.csv";

        public static event Action<bool> UpdateBalance;

        /// <summary>
        /// Maps each car name (column 0) to its column keys and trimmed cell texts. It stays null
        /// until Load finishes.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> _cars;

        public static float GetCarsBalanceFloatValue(string car, string key)
        {
            string value = GetCarsBalanceStringValue(car, key);
            // Parsing uses the invariant culture, so "0.85" reads as 0.85 whatever the system
            // locale is.
            return value.Length == 0 ? 0f : float.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public static string GetCarsBalanceStringValue(string car, string key)
        {
            if (_cars == null)
            {
                Load();
            }
            // A null car goes straight to the error path and never reaches the dictionary, which
            // would throw on a null key.
            if (car != null && _cars.TryGetValue(car, out Dictionary<string, string> row) && row.TryGetValue(key, out string value))
            {
                return value;
            }
            Debug.LogError($"No balance value \"{key}\" for car \"{car}\" in {FileName}.");
            return string.Empty;
        }

        private static void Load()
        {
            Dictionary<string, Dictionary<string, string>> cars = new Dictionary<string, Dictionary<string, string>>();
            string[] lines = File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, FileName));
            string[] keys = lines[0].Split(',');
            for (int i = 1; i < lines.Length; i++)
            {
                if (string.IsNullOrWhiteSpace(lines[i]))
                {
                    continue;
                }
                string[] cells = lines[i].Split(',');
                Dictionary<string, string> row = new Dictionary<string, string>();
                // Column 0 holds the car name, so values start at index 1. A row shorter than the
                // header lacks the remaining keys, and cells beyond the header are dropped. For
                // example, header "Name,Speed" and row "CarA, 1.2" give CarA → Speed = "1.2".
                for (int k = 1; k < keys.Length && k < cells.Length; k++)
                {
                    row[keys[k].Trim()] = cells[k].Trim();
                }
                // A repeated car name replaces the earlier row.
                cars[cells[0].Trim()] = row;
            }
            // The table is assigned before the event is raised, so a handler that looks up values
            // reads this table instead of loading it again.
            _cars = cars;
            UpdateBalance?.Invoke(true);
        }
    }
}
