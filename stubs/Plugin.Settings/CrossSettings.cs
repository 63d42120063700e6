// Stand-in for Xam.Plugins.Settings: CrossSettings.Current keeps its values in settings.json under $SELMELIA_DATA_DIR or the user's local app data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Only int, bool, string and DateTime values are kept here. The plugin's interface also offers
    /// other value types, Remove and Contains, and takes an optional file name on each call.
    /// </summary>
    public interface ISettings
    {
        int GetValueOrDefault(string key, int defaultValue);
        bool GetValueOrDefault(string key, bool defaultValue);
        string GetValueOrDefault(string key, string defaultValue);
        DateTime GetValueOrDefault(string key, DateTime defaultValue);
        void AddOrUpdateValue(string key, int value);
        void AddOrUpdateValue(string key, bool value);
        void AddOrUpdateValue(string key, string value);
        void AddOrUpdateValue(string key, DateTime value);
        void Clear();
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();
    }

    internal class FileSettings : ISettings
    {
        private readonly object _lock = new object();

        private static string FilePath
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("SELMELIA_DATA_DIR");
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "selmelia");
                }
                return Path.Combine(folder, "settings.json");
            }
        }

        private string _path;
        private Dictionary<string, string> _values;

        // The values are read again when the data folder changes.
        private Dictionary<string, string> Load()
        {
            var path = FilePath;
            if (path != _path)
            {
                _values = File.Exists(path)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                    : new Dictionary<string, string>();
                _path = path;
            }
            return _values;
        }

        private string Get(string key)
        {
            lock (_lock)
            {
                return Load().TryGetValue(key, out var value) ? value : null;
            }
        }

        // A null value removes the key, so the caller's default is read back.
        private void Set(string key, string value)
        {
            lock (_lock)
            {
                var values = Load();
                if (value == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = value;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(_path));
                File.WriteAllText(_path, JsonSerializer.Serialize(values));
            }
        }

        public int GetValueOrDefault(string key, int defaultValue)
        {
            var value = Get(key);
            return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
        }

        public bool GetValueOrDefault(string key, bool defaultValue)
        {
            var value = Get(key);
            return value == null ? defaultValue : bool.Parse(value);
        }

        public string GetValueOrDefault(string key, string defaultValue)
        {
            return Get(key) ?? defaultValue;
        }

        public DateTime GetValueOrDefault(string key, DateTime defaultValue)
        {
            var value = Get(key);
            return value == null ? defaultValue : DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        public void AddOrUpdateValue(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));

        public void AddOrUpdateValue(string key, bool value) => Set(key, value.ToString());

        public void AddOrUpdateValue(string key, string value) => Set(key, value);

        public void AddOrUpdateValue(string key, DateTime value) => Set(key, value.ToString("o", CultureInfo.InvariantCulture));

        public void Clear()
        {
            lock (_lock)
            {
                Load().Clear();
                File.Delete(_path);
            }
        }
    }
}
