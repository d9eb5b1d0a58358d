// Stands in for the phone itself: the state Xamarin.Essentials reads on a device, kept in a data folder.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class PhoneState
    {
        internal class PhoneFile
        {
            public Location Fix;
            public string PlaceName;
            public PermissionStatus LocationPermission = PermissionStatus.Denied;
            public bool Online = true;
            public double BatteryLevel = 0.8;
        }

        internal class Store
        {
            public ConcurrentDictionary<string, string> Preferences, SecureStorage;
            public List<string> Versions;
            public bool FirstLaunchEver, FirstLaunchForCurrentVersion;
            public PhoneFile Phone;
        }

        static readonly object gate = new object();
        static readonly List<string> asked = new List<string>();
        static string dataFolder;
        static Store store;

        public static string DataFolder
        {
            get
            {
                lock (gate)
                {
                    if (dataFolder == null)
                        DataFolder = Environment.GetEnvironmentVariable("ALLEVEX_PHONE_DATA")
                            ?? Directory.CreateTempSubdirectory("allevex-phone-").FullName;
                    return dataFolder;
                }
            }
            set
            {
                lock (gate)
                {
                    Directory.CreateDirectory(value);
                    dataFolder = value;
                    var versions = Read<List<string>>("versions.json");
                    // Setting a folder discards the state loaded before and reads everything from
                    // that folder's JSON files, so an empty folder behaves as a phone on which the
                    // app was never launched.
                    store = new Store
                    {
                        Preferences = Read<ConcurrentDictionary<string, string>>("preferences.json") ?? new ConcurrentDictionary<string, string>(),
                        SecureStorage = Read<ConcurrentDictionary<string, string>>("securestorage.json") ?? new ConcurrentDictionary<string, string>(),
                        FirstLaunchEver = versions == null,
                        Versions = versions ?? new List<string>(),
                        FirstLaunchForCurrentVersion = versions == null || versions.Count == 0 || versions[^1] != VersionTracking.CurrentVersion,
                        Phone = Read<PhoneFile>("phone.json") ?? new PhoneFile()
                    };
                }
            }
        }

        public static Location Fix { get => Phone.Fix; set { Phone.Fix = value; SavePhone(); } }
        public static string PlaceName { get => Phone.PlaceName; set { Phone.PlaceName = value; SavePhone(); } }
        public static PermissionStatus LocationPermission { get => Phone.LocationPermission; set { Phone.LocationPermission = value; SavePhone(); } }
        public static bool Online { get => Phone.Online; set { Phone.Online = value; SavePhone(); } }
        public static double BatteryLevel { get => Phone.BatteryLevel; set { Phone.BatteryLevel = value; SavePhone(); } }

        public static IReadOnlyList<string> Asked { get { lock (asked) return asked.ToArray(); } }

        public static void ClearAsked()
        {
            lock (asked) asked.Clear();
        }

        internal static void Ask(string what)
        {
            lock (asked) asked.Add(what);
        }

        // The loaded state of the current data folder (loads the default folder on first use).
        internal static Store State
        {
            get
            {
                lock (gate)
                {
                    _ = DataFolder;
                    return store;
                }
            }
        }

        static PhoneFile Phone => State.Phone;

        static void SavePhone() => Save("phone.json", Phone);

        static T Read<T>(string file) where T : class
        {
            var path = Path.Combine(dataFolder, file);
            return File.Exists(path)
                ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None })
                : null;
        }

        internal static void Save(string file, object value)
        {
            lock (gate) File.WriteAllText(Path.Combine(DataFolder, file), JsonConvert.SerializeObject(value, Formatting.Indented));
        }
    }
}
