// Stand-in for Xamarin.Essentials' Preferences: values kept in a JSON file under the user's local application data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Only string and long overloads exist here, without the sharedName overloads, ContainsKey or
    /// Clear that Xamarin.Essentials Preferences offers.
    /// </summary>
    public static class Preferences
    {
        static readonly object gate = new object();

        static string FilePath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Preferences", "preferences.json");

        static Dictionary<string, string> Load()
        {
            var path = FilePath;
            if (!File.Exists(path))
                return new Dictionary<string, string>();
            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>();
        }

        static void Save(Dictionary<string, string> values)
        {
            var path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonSerializer.Serialize(values));
        }

        static string GetRaw(string key)
        {
            lock (gate)
                return Load().TryGetValue(key, out var value) ? value : null;
        }

        static void SetRaw(string key, string value)
        {
            lock (gate)
            {
                var values = Load();
                values[key] = value;
                Save(values);
            }
        }

        public static void Remove(string key)
        {
            lock (gate)
            {
                var values = Load();
                if (values.Remove(key))
                    Save(values);
            }
        }

        public static string Get(string key, string defaultValue) => GetRaw(key) ?? defaultValue;

        public static long Get(string key, long defaultValue) => GetRaw(key) is string s && long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;

        public static void Set(string key, string value)
        {
            if (value == null)
                Remove(key);
            else
                SetRaw(key, value);
        }

        public static void Set(string key, long value) => SetRaw(key, value.ToString(CultureInfo.InvariantCulture));
    }
}
