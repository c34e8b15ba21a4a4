// Stand-in for the Plugin.Settings package (CrossSettings, ISettings): the phone's preferences store.
// Values are kept as invariant text in one JSON file, written on every change. The file is the one named
// by the environment variable PLUGIN_SETTINGS_FILE, else LocalApplicationData/Plugin.Settings/settings.json;
// the variable is read on each call, so a test that points it at a new file gets a fresh store.
// A fileName argument keeps its keys apart ("fileName/key").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue, string fileName = null);
        bool GetValueOrDefault(string key, bool defaultValue, string fileName = null);
        int GetValueOrDefault(string key, int defaultValue, string fileName = null);
        long GetValueOrDefault(string key, long defaultValue, string fileName = null);
        double GetValueOrDefault(string key, double defaultValue, string fileName = null);
        decimal GetValueOrDefault(string key, decimal defaultValue, string fileName = null);
        DateTime GetValueOrDefault(string key, DateTime defaultValue, string fileName = null);
        bool AddOrUpdateValue(string key, string value, string fileName = null);
        bool AddOrUpdateValue(string key, bool value, string fileName = null);
        bool AddOrUpdateValue(string key, int value, string fileName = null);
        bool AddOrUpdateValue(string key, long value, string fileName = null);
        bool AddOrUpdateValue(string key, double value, string fileName = null);
        bool AddOrUpdateValue(string key, decimal value, string fileName = null);
        bool AddOrUpdateValue(string key, DateTime value, string fileName = null);
        void Remove(string key, string fileName = null);
        void Clear(string fileName = null);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();
    }

    public class FileSettings : ISettings
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private readonly object _lock = new object();
        private Dictionary<string, string> _values;
        private string _path;

        /// <summary>The file in use now.</summary>
        public static string FilePath =>
            Environment.GetEnvironmentVariable("PLUGIN_SETTINGS_FILE") is string p && p.Length > 0 ? p
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Plugin.Settings", "settings.json");

        private Dictionary<string, string> Values()
        {
            var path = FilePath;
            if (_values == null || path != _path)
            {
                _path = path;
                _values = File.Exists(path)
                    ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                    : new Dictionary<string, string>();
            }
            return _values;
        }

        private void Save()
        {
            var dir = Path.GetDirectoryName(Path.GetFullPath(_path));
            Directory.CreateDirectory(dir);
            File.WriteAllText(_path, JsonConvert.SerializeObject(_values, Formatting.Indented));
        }

        private static string Key(string key, string fileName) => fileName == null ? key : fileName + "/" + key;

        private T Get<T>(string key, T defaultValue, string fileName)
        {
            lock (_lock)
            {
                if (!Values().TryGetValue(Key(key, fileName), out var text) || text == null) return defaultValue;
                try
                {
                    if (typeof(T) == typeof(DateTime))
                        return (T)(object)DateTime.Parse(text, Inv, DateTimeStyles.RoundtripKind);
                    return (T)Convert.ChangeType(text, typeof(T), Inv);
                }
                catch (FormatException)
                {
                    return defaultValue;
                }
            }
        }

        private bool Set(string key, object value, string fileName)
        {
            string text = value is DateTime d ? d.ToString("o", Inv)
                : value is double x ? x.ToString("R", Inv)
                : Convert.ToString(value, Inv);
            lock (_lock)
            {
                var values = Values();
                if (value == null) values.Remove(Key(key, fileName));
                else values[Key(key, fileName)] = text;
                Save();
            }
            return true;
        }

        public string GetValueOrDefault(string key, string defaultValue, string fileName = null) => Get(key, defaultValue, fileName);
        public bool GetValueOrDefault(string key, bool defaultValue, string fileName = null) => Get(key, defaultValue, fileName);
        public int GetValueOrDefault(string key, int defaultValue, string fileName = null) => Get(key, defaultValue, fileName);
        public long GetValueOrDefault(string key, long defaultValue, string fileName = null) => Get(key, defaultValue, fileName);
        public double GetValueOrDefault(string key, double defaultValue, string fileName = null) => Get(key, defaultValue, fileName);
        public decimal GetValueOrDefault(string key, decimal defaultValue, string fileName = null) => Get(key, defaultValue, fileName);
        public DateTime GetValueOrDefault(string key, DateTime defaultValue, string fileName = null) => Get(key, defaultValue, fileName);
        public bool AddOrUpdateValue(string key, string value, string fileName = null) => Set(key, value, fileName);
        public bool AddOrUpdateValue(string key, bool value, string fileName = null) => Set(key, value, fileName);
        public bool AddOrUpdateValue(string key, int value, string fileName = null) => Set(key, value, fileName);
        public bool AddOrUpdateValue(string key, long value, string fileName = null) => Set(key, value, fileName);
        public bool AddOrUpdateValue(string key, double value, string fileName = null) => Set(key, value, fileName);
        public bool AddOrUpdateValue(string key, decimal value, string fileName = null) => Set(key, value, fileName);
        public bool AddOrUpdateValue(string key, DateTime value, string fileName = null) => Set(key, value, fileName);

        public void Remove(string key, string fileName = null) => Set(key, null, fileName);

        /// <summary>Removes every key (only those of fileName when one is given).</summary>
        public void Clear(string fileName = null)
        {
            lock (_lock)
            {
                var values = Values();
                if (fileName == null) values.Clear();
                else foreach (var k in new List<string>(values.Keys)) if (k.StartsWith(fileName + "/")) values.Remove(k);
                Save();
            }
        }
    }
}
