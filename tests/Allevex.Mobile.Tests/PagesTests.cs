/*
 * Tests that drive the app through AppRun, a scripted phone whose screen comes back as text lines
 * such as "page:", "row:" and "label:", and compare what it shows with what the stub API returns
 * through Get and Send. Each test starts its own app in a using declaration, so the app is
 * disposed when the test ends. Checks on maps and view models run inside FormsHost.Invoke because
 * they touch UI objects. Expected date and time texts are built from the API's UTC values,
 * converted to local time with the same format strings, so the assertions hold in any time zone.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Allevex.Mobile.Services.DeviceGroup.Model;
using Allevex.Mobile.ViewModels;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms.Maps;
using Map = Xamarin.Forms.Maps.Map;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace Allevex.Mobile.Tests
{
    // The pages reached from Home: location history, share code, settings, notifications, places, permission.
    public class PagesTests
    {
        /// <summary>
        /// Query paths for the family's device list and place list, used to confirm that a UI
        /// action reached the server.
        /// </summary>
        private static readonly string Family = $"api/Device?fId={AppRun.FamilyId}";
        private static readonly string Places = $"api/Place?fId={AppRun.FamilyId}";

        // A new member of the family, with no fixes yet.
        private static string AddMember(string name) =>
            (string)JObject.Parse(AppRun.Send(HttpMethod.Post, "api/Device", $"{{\"FamilyCode\":\"{AppRun.FamilyCode}\",\"Name\":\"{name}\"}}"))["DeviceId"];

        /// <summary>
        /// Single throws unless exactly one map host exists, so any test reading the map fails if
        /// the page shows none or several.
        /// </summary>
        private static Map ShownMap() => FormsHost.Maps.Single().Map;

        [Fact]
        public void LocationHistoryShowsDaysStaysAndMap()
        {
            using var app = AppRun.Start(joinedAs: AppRun.AnnaId);
            // The expected day headers come from the grouped endpoint, converted to local time and
            // formatted "ddd d MMM" as the page shows them.
            var stays = JArray.Parse(app.Get($"api/Device/location/grouped?fId={AppRun.FamilyId}&dId={AppRun.BenId}"));
            var days = stays.Select(s => ((DateTime)s["FromTime"]).ToLocalTime().ToString("ddd d MMM")).ToList();

            app.Do("tap detailsicon");
            var screen = app.WaitFor("page: Location history");
            Assert.Contains("label: Ben", screen);
            var rows = screen.Split('\n').Where(l => l.StartsWith("row: ")).ToList();
            // The first two rows are day headers, newest first; the third row is the first stay
            // listed under them, with its battery level at the end.
            Assert.Equal(new[] { $"row: {days[0]}", $"row: {days[1]}" }, rows.Take(2));
            Assert.Contains("| Near Elm Street since ", rows[2]);
            Assert.EndsWith("| image: battery | 80%", rows[2]);

            // Tapping the second header switches the list to that day, so the other day's place
            // must disappear.
            app.Do($"tap {days[1]}");
            screen = app.WaitFor("Near Hill School from ");
            Assert.Contains("| image: battery | 35%", screen);
            Assert.DoesNotContain("Elm Street", screen);
            FormsHost.Invoke(() =>
            {
                var map = ShownMap();
                var route = map.MapElements.OfType<Polyline>().Single();
                Assert.Contains(new Position(51.5155, -0.0922), route.Geopath);
                Assert.Contains(map.Pins, p => p.Position == new Position(51.5155, -0.0922));
                var history = (LocationHistoryViewModel)FormsHost.CurrentPage.BindingContext;
                // Every listed entry must carry the same colour as the drawn route.
                Assert.All(history.Locations, l => Assert.Equal(route.StrokeColor, l.RouteColor));
            });

            // Tapping a stay centres the map on that stay's position.
            app.Do("tap Hill School");
            Assert.Contains("map: Street, centre 51.5155,-0.0922", app.Screen);
        }

        [Fact]
        public void LocationHistoryOfMemberWithoutFixesSaysSo()
        {
            // With start: false the member is added before the phone starts, so the first load of
            // Home already lists the new member.
            using var app = AppRun.Start(joinedAs: AppRun.AnnaId, start: false);
            var dan = AddMember("Dan");
            app.Phone.Start(app.Data);
            app.WaitFor("row: Dan |");

            // A member with no position reports is reached through the warning entry in its row.
            app.Do("tap warning");
            var screen = app.WaitFor("page: Location history");
            Assert.Contains("label: Dan", screen);
            Assert.Contains("label: No locations recorded for this day", screen);

            // A fix arrives: once pulled, the stay is listed and the banner is gone.
            AppRun.PostFixes((dan, 51.53, -0.12, DateTime.UtcNow, 77, "Kings Cross"));
            app.Do("pull");
            // Poll keeps reading the screen until the new stay is shown and the empty-day banner
            // is gone, because the refresh after the pull finishes asynchronously.
            screen = AppRun.Poll(() => app.Screen, s => s.Contains("Near Kings Cross") && !s.Contains("No locations recorded"));
            Assert.Contains("Near Kings Cross", screen);
            Assert.DoesNotContain("No locations recorded", screen);
        }

        [Fact]
        public void RemoveAsksThenTakesMemberOffHome()
        {
            using var app = AppRun.Start(joinedAs: AppRun.AnnaId);
            // Do runs its steps in order: open the details page, then ask to remove.
            app.Do("tap detailsicon", "tap Remove");
            Assert.Contains("message: Remove Ben from your family?", app.Screen);

            app.Do("answer OK");
            var screen = app.WaitFor("page: Allevex (HomePage)");
            Assert.DoesNotContain("| Ben |", screen);
            Assert.Contains("| Cara |", screen);
            // The server list no longer holds the member, so the removal was sent to the API and
            // not only dropped from the screen.
            Assert.DoesNotContain("Ben", app.Get(Family));
        }

        [Fact]
        public void ShareCodeSharesInvitationAndOpensTerms()
        {
            using var app = AppRun.Start(joinedAs: AppRun.AnnaId, start: false);
            // Stored before the phone starts so the app reads this code at launch; it is stored in
            // lower case and expected on screen in upper case.
            Preferences.Set("FamilyCode", "abc234");
            app.Phone.Start(app.Data);
            // The support address is read from the stub's config file, so the expected text
            // follows whatever the stub serves.
            var supportEmail = (string)JObject.Parse(File.ReadAllText(Path.Combine(AppRun.Root, "stubs/AllevexApi/allevex-config.json")))["SupportEmail"];

            app.Do("tap Invite family");
            Assert.Contains("label: ABC234", app.WaitFor("page: Invite your family"));

            app.Do("tap Share");
            // The join URL is escaped with Uri.EscapeDataString because it travels as the link
            // query parameter.
            var link = "https://allevex.page.link/?link=" + Uri.EscapeDataString($"{AppRun.Api}web/join?code=ABC234");
            // Single also asserts that exactly one share request was made.
            var shared = app.Screen.Split('\n').Single(l => l.StartsWith("asked: share "));
            Assert.StartsWith("asked: share Join my family on Allevex | Join my family on Allevex!", shared);
            Assert.Contains(link, shared);
            Assert.Contains("Or use: ABC234", shared);
            Assert.Contains($"Questions? Write to us at {supportEmail}", shared);

            // Ending the steps with "screen" makes Do return the screen text, which records both
            // open requests.
            var screen = app.Do("tap Terms", "tap Privacy", "screen");
            Assert.Contains($"asked: open {AppRun.Api}web/terms", screen);
            Assert.Contains($"asked: open {AppRun.Api}web/policy", screen);
        }

        [Fact]
        public void SettingsSavesNamesAndNewPicture()
        {
            using var app = AppRun.Start(joinedAs: AppRun.AnnaId);
            // The picture is written under the app's data folder; its bytes are compared with what
            // the CDN serves after saving.
            var picture = Path.Combine(app.Data, "me.png");
            var bytes = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 1, 2, 3 };
            File.WriteAllBytes(picture, bytes);

            app.Do("tap Settings");
            var screen = app.WaitFor("page: Settings");
            Assert.Contains("entry: Anna", screen);
            Assert.Contains("entry: The Smiths", screen);
            Assert.Contains($"image: {AppRun.Api}cdn/profile-pictures/{AppRun.AnnaId}-100x100-resized.png", screen);

            // The photo step comes before the tap that opens the picker, and both names are typed
            // before a single Save.
            app.Do($"photo {picture}", "tap Choose picture", "type Your name = Annie", "type Family name = The Annies", "tap Save");
            Assert.Contains("alert: Profile picture updated", app.Screen);
            app.Do("answer OK");
            screen = app.WaitFor("page: Allevex (HomePage)");
            Assert.Contains("label: The Annies", screen);
            Assert.Contains("| Annie |", screen);
            // The stored device name changes only after a successful save; the refusal test below
            // expects it unchanged.
            Assert.Equal("Annie", Preferences.Get("DeviceName", null));
            Assert.Contains("\"Annie\"", app.Get(Family));
            Assert.Contains("The Annies", app.Get($"api/DeviceGroup?id={AppRun.FamilyId}"));
            using var http = new HttpClient();
            // The server keeps the uploaded bytes unchanged under the resized picture name.
            Assert.Equal(bytes, http.GetByteArrayAsync($"{AppRun.Api}cdn/profile-pictures/{AppRun.AnnaId}-100x100-resized.png").Result);
        }

        [Fact]
        public void SettingsShowsServerRefusal()
        {
            using var app = AppRun.Start(joinedAs: AppRun.AnnaId);
            app.Do("tap Settings", "type Your name = Annie");
            // Deleting the device on the server after the name is typed makes the next Save fail.
            AppRun.Send(HttpMethod.Delete, $"api/Device?fId={AppRun.FamilyId}&dId={AppRun.AnnaId}");

            app.Do("tap Save");
            var screen = app.Screen;
            Assert.Contains("alert: Error", screen);
            Assert.Contains("message: Device not found", screen);
            // A refused save leaves the stored name as it was.
            Assert.Equal("Anna", Preferences.Get("DeviceName", null));
        }

        [Fact]
        public void NotificationsListNewestFirstAndRefresh()
        {
            using var app = AppRun.Start(joinedAs: AppRun.AnnaId);
            app.Do("tap Notifications");
            Assert.Contains("label: No notifications yet", app.WaitFor("page: Notifications"));

            // Two notifications are posted 20 ms apart so their CreatedOn values differ and the
            // order is fixed.
            foreach (var (title, body) in new[] { ("Panic", "Ben needs help"), ("Hello", "Cara says hi") })
            {
                AppRun.Send(HttpMethod.Post, "api/DeviceNotification/notify",
                    $"{{\"SourceDeviceId\":\"{AppRun.BenId}\",\"TargetFamilyId\":\"{AppRun.FamilyId}\",\"Title\":\"{title}\",\"Body\":\"{body}\"}}");
                Task.Delay(20).Wait();
            }
            // The API lists newest first, so times[0] belongs to the second notification posted;
            // "g" is the short date and time format the rows use.
            var times = JArray.Parse(app.Get($"api/DeviceNotification/notifications?fId={AppRun.FamilyId}&dId={AppRun.AnnaId}"))
                .Select(n => ((DateTime)n["CreatedOn"]).ToLocalTime().ToString("g")).ToList();

            app.Do("pull");
            var rows = app.WaitFor("row: ").Split('\n').Where(l => l.StartsWith("row: ")).ToList();
            Assert.Equal(new[] { $"row: Hello | Cara says hi | {times[0]}", $"row: Panic | Ben needs help | {times[1]}" }, rows);
            Assert.DoesNotContain("No notifications yet", app.Screen);
        }

        // Anna on a phone that may use its location, with a fix.
        private static AppRun StartAnnaWithFix() => AppRun.StartWithFix(51.52, -0.1, null);

        [Fact]
        public void PlacesAddEditAndDelete()
        {
            using var app = StartAnnaWithFix();
            app.Do("tap Places");
            Assert.Contains("label: No places yet", app.WaitFor("page: Places"));

            app.Do("tap Add");
            // A new place's editor opens with its map centred on the phone's position.
            Assert.Contains("page: Edit place", app.WaitFor("map: Street, centre 51.52,-0.1"));
            app.Do("type Place name = School", "tap Save place");
            app.WaitFor("row: School");
            var place = (JObject)JArray.Parse(app.Get(Places)).Single();
            // Read as decimal so the stored latitude compares exactly.
            Assert.Equal(51.52m, (decimal)place["Lat"]);
            // The saved radius is kept to check that reopening the place restores the same visible
            // region.
            var radius = (double)place["Radius"];

            app.Do("tap School");
            var screen = app.WaitFor("entry: School");
            Assert.Contains("map: Street, centre 51.52,-0.1", screen);
            // Precision 0 compares the radius in whole metres.
            FormsHost.Invoke(() => Assert.Equal(radius, ShownMap().VisibleRegion.Radius.Meters, 0));
            app.Do("type Place name = Big School", "tap Save place");
            app.WaitFor("row: Big School");
            Assert.Equal("Big School", (string)JArray.Parse(app.Get(Places)).Single()["Name"]);

            app.Do("tap Big School", "tap Delete");
            Assert.Contains("message: Are you sure you want to delete this place?", app.Screen);
            app.Do("answer OK");
            app.WaitFor("label: No places yet");
            // An empty JSON array shows the delete reached the server.
            Assert.Equal("[]", app.Get(Places));
        }

        /// <summary>
        /// The cases show an empty name is refused, a 20000 m radius is refused as too big and 9000
        /// m is accepted, so the size limit lies between those two values.
        /// </summary>
        [Theory]
        [InlineData("", 100, "Please enter a name for the place.")]
        [InlineData("Park", 20000, "The place is too big. Zoom in and try again.")]
        [InlineData("Park", 9000, null)]
        public void PlaceEditorChecksNameAndRadius(string name, double radius, string refusal)
        {
            using var app = StartAnnaWithFix();
            app.Do("tap Places", "tap Add");
            // The editor has placed its map at the fix.
            app.WaitFor("map: Street, centre 51.52,-0.1");
            // What a pinch on the map does.
            FormsHost.Invoke(() => ShownMap().MoveToRegion(MapSpan.FromCenterAndRadius(new Position(51.5, -0.1), Distance.FromMeters(radius))));

            // With an empty name the typed step leaves the field blank.
            var screen = app.Do($"type Place name = {name}", "tap Save place", "screen");
            // A null refusal marks the case that must be saved and listed.
            if (refusal == null)
            {
                Assert.Contains("row: Park", app.WaitFor("page: Places"));
            }
            else
            {
                Assert.Contains($"message: {refusal}", screen);
                // A refused save must leave the server with no places.
                Assert.Equal("[]", app.Get(Places));
            }
        }

        [Fact]
        public void PermissionRequestPageAsksAndOpensSettings()
        {
            using var app = AppRun.Start(joinedAs: AppRun.AnnaId);
            app.WaitFor("page: Allevex (HomePage)");
            // The permission flow is started directly on the Home view model; the returned task is
            // discarded.
            FormsHost.Invoke(() => _ = ((HomeViewModel)FormsHost.CurrentPage.BindingContext).AlternatePermissionFlow());

            Assert.Contains("button: Open settings", app.WaitFor("page: Location permission"));
            // The request was made: the next one goes to the settings unless Android shows a rationale.
            Assert.False(Preferences.Get("UserBlockedPermissionDialog", true));
            // Open settings must ask the phone to show its settings.
            Assert.Contains("asked: settings", app.Do("tap Open settings", "screen"));
        }

        [Theory]
        [InlineData(true, 0.0, "Near Home since {0:HH:mm}")]
        [InlineData(true, 2.0, "Near Home since {0:dddd HH:mm}")]
        [InlineData(true, null, "Near Home today")]
        [InlineData(false, 2.0, "Near Home from {0:HH:mm} to {1:HH:mm}")]
        public void StayLabel(bool latest, double? daysAgo, string expected)
        {
            // A null daysAgo gives no start time, which the label turns into "today"; the end time
            // is set one hour later only for a stay that is not the latest.
            DateTime? from = daysAgo.HasValue ? DateTime.UtcNow.AddDays(-daysAgo.Value) : null;
            DateTime? to = latest ? null : from?.AddHours(1);
            var stay = new LocationHistoryEntryModel { Place = "Home", IsLatest = latest, FromTime = from, ToTime = to };
            // Both times are formatted in local time, e.g. daysAgo 2 adds the weekday name before
            // the time, while daysAgo 0 shows the time alone.
            Assert.Equal(string.Format(expected, from?.ToLocalTime(), to?.ToLocalTime()), stay.Label);
        }

        [Fact]
        public void StaysAreGroupedByLocalDayNewestFirst()
        {
            using var app = AppRun.Start(joinedAs: AppRun.AnnaId);
            var dan = AddMember("Dan");
            // Local midnight three days ago; offsets 9, 12 and 23.5 hours fall on that day and 32
            // hours falls at 08:00 on the next day.
            var day = DateTime.Today.AddDays(-3);
            AppRun.PostFixes(new[] { (9.0, "Park"), (12.0, "School"), (23.5, "Park"), (32.0, "Home") }
                .Select(f => (dan, 51.5, -0.1, day.AddHours(f.Item1).ToUniversalTime(), 50, f.Item2)).ToArray());

            LocationHistoryViewModel history = null;
            Task load = null;
            FormsHost.Invoke(() =>
            {
                // The view model is built on the UI thread, and its load task is waited on outside
                // Invoke so the UI thread stays free to finish it.
                history = new LocationHistoryViewModel { DeviceId = Guid.Parse(dan) };
                load = history.GetLocations();
            });
            load.Wait();

            // The four reports form two local days, newest first.
            Assert.Equal(new[] { day.AddDays(1).ToString("ddd d MMM"), day.ToString("ddd d MMM") }, history.Dates.Select(d => d.Key));
            // Locations holds the single stay of the newest day.
            Assert.Equal(new[] { "Home" }, history.Locations.Select(l => l.Place));
            Assert.Equal(new[] { "Park", "School", "Park" }, history.Dates.Last().Select(l => l.Place));
            // Within a day stays run newest first: 23.5, 12 and 9 hours after local midnight.
            Assert.Equal(new[] { 23.5, 12.0, 9.0 }, history.Dates.Last().Select(l => (l.FromTime.Value.ToLocalTime() - day).TotalHours));
        }
    }
}
