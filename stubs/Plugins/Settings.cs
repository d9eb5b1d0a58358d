// Stands in for Plugin.Settings (Xam.Plugins.Settings): CrossSettings.Current keeps the values in memory.
using System.Collections.Generic;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);

        bool GetValueOrDefault(string key, bool defaultValue);

        int GetValueOrDefault(string key, int defaultValue);

        double GetValueOrDefault(string key, double defaultValue);

        bool AddOrUpdateValue(string key, string value);

        bool AddOrUpdateValue(string key, bool value);

        bool AddOrUpdateValue(string key, int value);

        bool AddOrUpdateValue(string key, double value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new SettingsImplementation();

        class SettingsImplementation : ISettings
        {
            /// <summary>
            /// Nothing is written to platform storage, so unlike the plugin's values these are lost
            /// when the process ends.
            /// </summary>
            readonly Dictionary<string, object> _values = new Dictionary<string, object>();

            public string GetValueOrDefault(string key, string defaultValue) => Get(key, defaultValue);

            public bool GetValueOrDefault(string key, bool defaultValue) => Get(key, defaultValue);

            public int GetValueOrDefault(string key, int defaultValue) => Get(key, defaultValue);

            public double GetValueOrDefault(string key, double defaultValue) => Get(key, defaultValue);

            public bool AddOrUpdateValue(string key, string value) => Set(key, value);

            public bool AddOrUpdateValue(string key, bool value) => Set(key, value);

            public bool AddOrUpdateValue(string key, int value) => Set(key, value);

            public bool AddOrUpdateValue(string key, double value) => Set(key, value);

            T Get<T>(string key, T defaultValue)
            {
                return _values.TryGetValue(key, out var value) ? (T)value : defaultValue;
            }

            bool Set(string key, object value)
            {
                _values[key] = value;
                return true;
            }
        }
    }
}
