// Stands in for Xamarin.Essentials Preferences, SecureStorage, VersionTracking and FileSystem on the phone.
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        public static string Get(string key, string defaultValue) =>
            PhoneState.State.Preferences.TryGetValue(key, out var value) ? value : defaultValue;

        public static bool Get(string key, bool defaultValue) => bool.Parse(Get(key, defaultValue.ToString()));

        public static double Get(string key, double defaultValue) =>
            double.Parse(Get(key, defaultValue.ToString("R", CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);

        // Stored as DateTime.ToBinary, as the package does.
        public static DateTime Get(string key, DateTime defaultValue) =>
            DateTime.FromBinary(long.Parse(Get(key, defaultValue.ToBinary().ToString())));

        public static void Set(string key, string value)
        {
            if (value == null)
                PhoneState.State.Preferences.TryRemove(key, out _);
            else
                PhoneState.State.Preferences[key] = value;
            PhoneState.Save("preferences.json", PhoneState.State.Preferences);
        }

        public static void Set(string key, bool value) => Set(key, value.ToString());

        public static void Set(string key, double value) => Set(key, value.ToString("R", CultureInfo.InvariantCulture));

        public static void Set(string key, DateTime value) => Set(key, value.ToBinary().ToString());

        public static void Clear()
        {
            PhoneState.State.Preferences.Clear();
            PhoneState.Save("preferences.json", PhoneState.State.Preferences);
        }
    }

    public static class SecureStorage
    {
        public static Task<string> GetAsync(string key) =>
            Task.FromResult(PhoneState.State.SecureStorage.TryGetValue(key, out var value) ? value : null);

        public static Task SetAsync(string key, string value)
        {
            PhoneState.State.SecureStorage[key] = value;
            // Written as plain JSON in the data folder, whereas the package keeps these values
            // encrypted by the platform's keystore or keychain.
            PhoneState.Save("securestorage.json", PhoneState.State.SecureStorage);
            return Task.CompletedTask;
        }

        public static void RemoveAll()
        {
            PhoneState.State.SecureStorage.Clear();
            PhoneState.Save("securestorage.json", PhoneState.State.SecureStorage);
        }
    }

    public static class VersionTracking
    {
        // The installed app's version name.
        public static string CurrentVersion => "1.0.0";

        public static bool IsFirstLaunchEver => PhoneState.State.FirstLaunchEver;

        public static bool IsFirstLaunchForCurrentVersion => PhoneState.State.FirstLaunchForCurrentVersion;

        public static void Track()
        {
            var versions = PhoneState.State.Versions;
            lock (versions)
            {
                if (versions.Count == 0 || versions[^1] != CurrentVersion)
                    versions.Add(CurrentVersion);
                PhoneState.Save("versions.json", versions);
            }
        }
    }

    public static class FileSystem
    {
        public static string AppDataDirectory => Directory.CreateDirectory(Path.Combine(PhoneState.DataFolder, "appdata")).FullName;
    }
}
