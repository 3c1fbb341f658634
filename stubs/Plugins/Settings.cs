// Stand-in for Xam.Plugins.Settings: values are kept in settings.json in the app data folder.
using System.Collections.Generic;
using Plugin.Settings.Abstractions;
using Stubs;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);
        bool GetValueOrDefault(string key, bool defaultValue);
        bool AddOrUpdateValue(string key, string value);
        bool AddOrUpdateValue(string key, bool value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        static ISettings _current;

        public static bool IsSupported => true;

        public static ISettings Current => _current ?? (_current = new FileSettings());
    }

    class FileSettings : ISettings
    {
        const string FileName = "settings.json";

        readonly Dictionary<string, string> _values = AppData.Load<Dictionary<string, string>>(FileName);

        public string GetValueOrDefault(string key, string defaultValue)
        {
            lock (_values)
                return _values.TryGetValue(key, out var value) ? value : defaultValue;
        }

        public bool GetValueOrDefault(string key, bool defaultValue)
        {
            var value = GetValueOrDefault(key, null);
            return value == null ? defaultValue : bool.Parse(value);
        }

        public bool AddOrUpdateValue(string key, string value)
        {
            lock (_values)
            {
                _values[key] = value;
                AppData.Save(FileName, _values);
            }
            return true;
        }

        public bool AddOrUpdateValue(string key, bool value) => AddOrUpdateValue(key, value.ToString());
    }
}
