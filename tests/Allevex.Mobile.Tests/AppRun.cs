using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Allevex.Phone;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Allevex.Mobile.Tests
{
    /// <summary>
    /// Starts the app as the program does: the server stand-in on 127.0.0.1 and MainActivity on the
    /// stand-in phone, each run with a new phone data folder and a new server.
    /// </summary>
    public sealed class AppRun : IDisposable
    {
        public const string FamilyCode = "ABC234";
        public const string AnnaId = "d0000000-0000-4000-8000-000000000001";
        public const string BenId = "d0000000-0000-4000-8000-000000000002";
        public const string CaraId = "d0000000-0000-4000-8000-000000000003";
        public const string FamilyId = "5a1c0b6e-0000-4000-8000-000000000001";
        public static readonly string Root = FindRoot();
        public static readonly int Port;
        public static string Api => $"http://127.0.0.1:{Port}/";

        public readonly Phone.Phone Phone = new Phone.Phone();
        public readonly string Data = Directory.CreateTempSubdirectory("allevex-phone").FullName;
        private readonly string _serverArgs;
        private Process _server;

        static AppRun()
        {
            var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            Port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var config = File.ReadAllText(Path.Combine(Root, "stubs/AllevexApi/allevex-config.json")).Replace(":5080/", $":{Port}/");
            var path = Path.Combine(Path.GetTempPath(), $"allevex-config-{Port}.json");
            File.WriteAllText(path, config);
            Environment.SetEnvironmentVariable("ALLEVEX_CONFIG", path);
        }

        /// <param name="seed">Seed the server with the example family, its fixes moved to the last two days.</param>
        /// <param name="joinedAs">Start as this seeded member, already joined, as a second start would.</param>
        private AppRun(bool seed, string joinedAs, bool start)
        {
            _serverArgs = $"{Path.Combine(AppContext.BaseDirectory, "AllevexApi.dll")} --Port {Port} --Logging:LogLevel:Default=Warning";
            if (seed)
            {
                _serverArgs += $" --Seed {WriteSeed()}";
            }
            StartServer();
            if (joinedAs != null)
            {
                PhoneState.DataFolder = Data;
                VersionTracking.Track();
                Preferences.Set("JoinedFamily", true);
                Preferences.Set("DeviceId", joinedAs);
                Preferences.Set("FamilyId", FamilyId);
                Preferences.Set("FamilyCode", FamilyCode);
                Preferences.Set("DeviceName", "Anna");
            }
            if (start)
            {
                Phone.Start(Data);
            }
        }

        public static AppRun Start(bool seed = true, string joinedAs = null, bool start = true) => new AppRun(seed, joinedAs, start);

        /// <summary>Starts as Anna, joined, on a phone that may use its location and has a fix at the place.</summary>
        public static AppRun StartWithFix(double lat, double lng, string place, bool start = true)
        {
            var app = Start(joinedAs: AnnaId, start: false);
            PhoneState.LocationPermission = PermissionStatus.Granted;
            PhoneState.Fix = new Location(lat, lng);
            PhoneState.PlaceName = place;
            if (start)
            {
                app.Phone.Start(app.Data);
            }
            return app;
        }

        /// <summary>Runs the commands in order and returns what the last one printed.</summary>
        public string Do(params string[] commands)
        {
            var output = "";
            foreach (var command in commands)
            {
                output = Phone.Run(command);
            }
            return output;
        }

        public string Screen => Phone.Run("screen");

        /// <summary>The shown screen once it contains the text; fails after ten seconds.</summary>
        public string WaitFor(string text)
        {
            var screen = Poll(() => Screen, s => s.Contains(text));
            Assert.Contains(text, screen);
            return screen;
        }

        /// <summary>What read gives once it is done, or the last it gave after ten seconds.</summary>
        public static T Poll<T>(Func<T> read, Func<T, bool> done)
        {
            var value = read();
            for (var i = 0; i < 50 && !done(value); i++)
            {
                Thread.Sleep(200);
                value = read();
            }
            return value;
        }

        public string Get(string path) => Send(HttpMethod.Get, path);

        /// <summary>The body of the server's answer to the request, which must succeed.</summary>
        public static string Send(HttpMethod method, string path, string json = null)
        {
            using var http = new HttpClient();
            var request = new HttpRequestMessage(method, Api + path);
            if (json != null)
            {
                request.Content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
            }
            return http.Send(request).EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result;
        }

        /// <summary>Posts the devices' fixes to the server, as their location syncs do; a fix read at time.</summary>
        public static void PostFixes(params (string DeviceId, double Lat, double Lng, DateTime Time, int BatteryLevel, string Place)[] fixes)
            => Send(HttpMethod.Post, "api/Device/location", new JArray(fixes.Select(f => new JObject
            {
                ["DeviceId"] = f.DeviceId, ["Lat"] = f.Lat, ["Lng"] = f.Lng, ["Timestamp"] = f.Time, ["ReadTime"] = f.Time,
                ["BatteryLevel"] = f.BatteryLevel, ["Place"] = f.Place
            })).ToString());

        /// <summary>Starts the server stand-in anew, with the run's seed, and waits until it answers.</summary>
        public void StartServer()
        {
            _server = Process.Start(new ProcessStartInfo("dotnet", _serverArgs));
            using var http = new HttpClient();
            for (var i = 0; ; i++)
            {
                try { http.GetAsync(Api + "web/terms").Wait(); break; }
                catch when (i < 100) { Thread.Sleep(100); }
            }
        }

        public void StopServer()
        {
            _server.Kill();
            _server.WaitForExit();
        }

        public void Dispose()
        {
            Phone.Stop();
            StopServer();
            // The billing stand-in keeps the phone's purchases for the whole process: later runs start unpaid.
            var store = Plugin.InAppBilling.CrossInAppBilling.Current;
            var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            ((System.Collections.IList)store.GetType().GetField("_purchases", flags).GetValue(store)).Clear();
            ((System.Collections.Generic.HashSet<string>)store.GetType().GetProperty("Paid", flags).GetValue(store)).Clear();
        }

        private static string WriteSeed()
        {
            var seed = JObject.Parse(File.ReadAllText(Path.Combine(Root, "stubs/AllevexApi/seed-example.json")));
            var times = seed["Locations"].Select(l => (DateTime)l["Timestamp"]).ToList();
            var shift = DateTime.UtcNow.AddMinutes(-10) - times.Max();
            foreach (var location in seed["Locations"])
            {
                location["Timestamp"] = location["ReadTime"] = ((DateTime)location["Timestamp"]).Add(shift);
            }
            var path = Path.Combine(Path.GetTempPath(), $"allevex-seed-{Port}.json");
            File.WriteAllText(path, seed.ToString());
            return path;
        }

        private static string FindRoot([System.Runtime.CompilerServices.CallerFilePath] string file = "")
            => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));
    }
}
