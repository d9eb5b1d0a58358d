/*
 * End-to-end tests of the home screen, run against a simulated phone. Each test starts the app
 * through AppRun, often with a location fix already set. It reads the rendered screen as text
 * through WaitFor and Do, and checks the server's JSON through ServerShows. Tests that need to
 * change the server or the phone before the first load pass start: false, make the change, then
 * call Phone.Start themselves. Tests that start location tracking stop it in a finally block, so
 * that tracking does not carry into later tests in the same process. The last tests call
 * DeviceModel and DistanceCalculator directly, with no running app.
 */
using System;
using System.Linq;
using System.Net.Http;
using Allevex.Mobile.Helpers;
using Allevex.Mobile.Services.DeviceGroup.Model;
using Allevex.Mobile.Services.Locations;
using Android.App;
using Xamarin.Essentials;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace Allevex.Mobile.Tests
{
    public class HomeTests
    {
        /// <summary>
        /// Server paths for the family's device list and for the notifications queued for BenId.
        /// Tests poll these paths to see what the app has sent.
        /// </summary>
        private static readonly string Family = $"api/Device?fId={AppRun.FamilyId}";
        private static readonly string BenNotifications = $"api/DeviceNotification/notifications?fId={AppRun.FamilyId}&dId={AppRun.BenId}";

        // Anna on a phone that may use its location, at Baker Street.
        private static AppRun StartAnnaWithFix(bool start = true) => AppRun.StartWithFix(51.52, -0.10, "Baker Street", start);

        /// <summary>
        /// Deletes a member's device on the server. Tests call this before the phone starts, so the
        /// first load misses that member; for AnnaId, the app instead finds itself removed.
        /// </summary>
        private static void RemoveFromServer(string deviceId) => AppRun.Send(HttpMethod.Delete, $"api/Device?fId={AppRun.FamilyId}&dId={deviceId}");

        // The server's answer once it contains the text (ten seconds).
        private static string ServerShows(AppRun app, string path, string text)
        {
            // Poll repeats the GET until the body contains the text. The Assert after it fails the
            // test if polling ended without a match.
            var body = AppRun.Poll(() => app.Get(path), b => b.Contains(text));
            Assert.Contains(text, body);
            return body;
        }

        /// <summary>
        /// Blocks until tracking has stopped, so the next test does not begin with a tracker still
        /// running.
        /// </summary>
        private static void StopTracking() => new LocationTrackerService().StopTracking().Wait();

        // An earlier run in this process may have left the location service running.
        private static void StopLocationService()
        {
            // ToList takes a snapshot, so the loop never enumerates the live collection while
            // services are being stopped.
            foreach (var service in PhoneSystem.Services.ToList())
            {
                // Each service is stopped with an Android intent built from its runtime type.
                Application.Context.StopService(new Android.Content.Intent(Application.Context, service.GetType()));
            }
        }

        /// <summary>
        /// The picture is posted before the phone starts, so the very first load already has it.
        /// </summary>
        [Fact]
        public void FamilyListAndMapShowEveryMember()
        {
            using var app = StartAnnaWithFix(start: false);
            const string picture = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC";
            // The JSON body is built by hand. Doubled braces in the interpolated string produce
            // literal braces.
            AppRun.Send(HttpMethod.Post, "api/Device/picture", $"{{\"FamilyId\":\"{AppRun.FamilyId}\",\"DeviceId\":\"{AppRun.BenId}\",\"Picture\":\"{picture}\"}}");
            app.Phone.Start(app.Data);
            try
            {
                var screen = app.WaitFor("Cara");
                Assert.Contains("label: The Smiths", screen);
                // Rows read battery, name, device icon, place and "Since". The time after "Since "
                // changes from run to run, so it is not checked.
                Assert.Contains("| 80% | Anna | image: android24 | Near Baker Street | Since ", screen);
                Assert.Contains("| 80% | Ben | image: apple24 | Near Elm Street | Since ", screen);
                Assert.Contains("| 50% | Cara | image: android24 | Near Elm Street | Since ", screen);
                // Pins: Ben's picture, the others a marker in their own colour; the map fits them all.
                Assert.Contains("marker: Anna |  | hue 209.6", screen);
                Assert.Contains("marker: Ben |  | picture", screen);
                Assert.Contains("marker: Cara |  | hue 120", screen);
                // The centre is the middle of the pins' bounding box. The latitude is (51.52 +
                // 51.5014) / 2 = 51.5107 and the longitude is (-0.10 + -0.1419) / 2 = -0.12095.
                // Cara's position, 51.5014,-0.1419, is the one the map controls test centres on.
                Assert.Contains("map: Street, centre 51.5107,-0.12095", screen);
                // This phone's fix went to the server; the others were asked for theirs.
                ServerShows(app, Family, "\"Place\":\"Baker Street\"");
                ServerShows(app, BenNotifications, "\"Action\":\"GetLocations\"");

                // A newer fix for BenId, with battery 30 and a new place, is posted straight to
                // the server. The "pull" gesture reloads the list, and Ben's row must change to
                // match.
                AppRun.PostFixes((AppRun.BenId, 51.51, -0.16, DateTime.UtcNow, 30, "Park Lane"));
                app.Do("pull");
                app.WaitFor("| 30% | Ben | image: apple24 | Near Park Lane");
            }
            finally
            {
                StopTracking();
            }
        }

        [Fact]
        public void PanicTellsTheFamily()
        {
            using var app = StartAnnaWithFix();
            try
            {
                // The whole family must have loaded before Panic is tapped.
                app.WaitFor("Cara");
                // The server cannot be reached: the user is told that the panic was not sent.
                app.StopServer();
                app.Do("tap Panic");
                Assert.Contains("message: Something went wrong while contacting the server.", app.WaitFor("alert: Panic wasn't sent"));
                app.Do("answer OK");
                // With the server back, the second tap succeeds. The notification must then reach
                // every other member, BenId and CaraId alike.
                app.StartServer();

                app.Do("tap Panic");
                var screen = app.WaitFor("alert: Panic sent");
                Assert.Contains("message: Your family has been told where you are.", screen);
                var sent = ServerShows(app, BenNotifications, "\"Title\":\"Panic!\"");
                // The message ends with a time, which is not checked.
                Assert.Contains("Anna needs help! Last seen near Baker Street at ", sent);
                ServerShows(app, $"api/DeviceNotification/notifications?fId={AppRun.FamilyId}&dId={AppRun.CaraId}", "\"Title\":\"Panic!\"");
            }
            finally
            {
                StopTracking();
            }
        }

        [Fact]
        public void TouchedMarkerShowsTheMembersName()
        {
            using var app = AppRun.Start(joinedAs: AppRun.AnnaId);
            app.WaitFor("marker: Cara");
            Assert.Contains("info window: Cara", app.Do("marker Cara", "screen"));

            // A plain pin has no custom pin: its window shows its label, and touching it opens nothing.
            var (map, _) = FormsHost.Maps.Single();
            FormsHost.Invoke(() => map.Pins.Add(new Pin { Label = "Meeting point", Position = new Position(51.5, -0.1) }));
            Assert.Contains("info window: Meeting point", app.Do("marker Meeting point", "screen"));
            // An empty result from Do shows that the tap produced nothing to report.
            Assert.Equal("", app.Do("tap Meeting point"));
        }

        [Fact]
        public void MapControlsActOnTheMapAndOpenPages()
        {
            using var app = StartAnnaWithFix();
            try
            {
                app.WaitFor("Cara");
                Assert.Contains("map: Satellite", app.Do("tap Satellite", "screen"));
                Assert.Contains("map: Street", app.Do("tap Default", "screen"));
                // The arrow buttons replace each other: after arrowdown the arrowup image shows,
                // and tapping arrowup removes it again.
                Assert.Contains("image: arrowup", app.Do("tap arrowdown", "screen"));
                Assert.DoesNotContain("image: arrowup", app.Do("tap arrowup", "screen"));
                // Tapping a member's row centres the map on that member's fix.
                Assert.Contains("centre 51.5014,-0.1419", app.Do("tap Cara", "screen"));

                // Anna's row comes first and has no directions: the first icon is Ben's.
                Assert.Contains("asked: map 51.5014,-0.1419 Driving", app.Do("tap directions", "screen"));
                // Unlike directions, the first details icon belongs to the first row, so the
                // history page is for Anna.
                var history = app.Do("tap detailsicon", "screen");
                Assert.Contains("(LocationHistoryPage)", history);
                Assert.Contains("label: Anna", history);

                app.Do("back");
                Assert.Contains("(ShareFamilyCodePage)", app.Do("tap Invite family", "screen"));
                foreach (var page in new[] { "Places", "Notifications", "Settings" })
                {
                    // Each pass goes back and waits for the home page, so the next tap lands on
                    // the home page rather than on the page just opened.
                    app.Do("back");
                    app.WaitFor("(HomePage)");
                    Assert.Contains($"({page}Page)", app.Do("tap " + page, "screen"));
                }
            }
            finally
            {
                StopTracking();
            }
        }

        [Fact]
        public void GivingPermissionStartsTrackingAndReloads()
        {
            using var app = AppRun.Start(joinedAs: AppRun.AnnaId);
            try
            {
                // Without permission, the home page shows a banner with a button.
                Assert.Contains("button: Give permission", app.WaitFor("Location permission needed"));
                // With the network off, the tap only raises an alert, and the banner stays after
                // OK.
                var screen = app.Do("network off", "tap Give permission", "screen");
                Assert.Contains("alert: No internet", screen);
                Assert.Contains("button: Give permission", app.Do("answer OK", "screen"));

                // Any location service left by an earlier run is stopped, so the check below sees
                // the service started by this tap.
                StopLocationService();
                // Permission and a fix at Kings Cross are set before the tap, so tracking starts
                // and the reload shows the new place.
                app.Do("network on", "permission granted", "location 51.53 -0.12 Kings Cross", "tap Give permission");
                screen = app.WaitFor("Anna | image: android24 | Near Kings Cross");
                Assert.DoesNotContain("Location permission needed", screen);
                // The location service must run in the foreground, which shows as a foreground
                // notification.
                Assert.Contains(PhoneSystem.Services, s => s.GetType().Name == "AndroidLocationService" && s.ForegroundNotification != null);

                // Back in the app after the permission was taken away: the banner returns.
                Assert.Contains("Location permission needed", app.Do("permission denied", "resume", "screen"));
            }
            finally
            {
                StopTracking();
            }
        }

        [Fact]
        public void AloneInTheFamilyOnePinAndNoPanic()
        {
            using var app = AppRun.Start(joinedAs: AppRun.AnnaId, start: false);
            // Both other members are removed before start, so the first load holds only this
            // device.
            RemoveFromServer(AppRun.BenId);
            RemoveFromServer(AppRun.CaraId);
            app.Phone.Start(app.Data);
            app.WaitFor("Anna");
            var (map, _) = FormsHost.Maps.Single();
            // With one pin, the map shows a five-mile radius, compared to three decimal places.
            Assert.Equal(5, map.VisibleRegion.Radius.Miles, 3);
            var screen = app.Do("tap Panic", "screen");
            Assert.Contains("alert: Panic wasn't sent", screen);
            Assert.Contains("message: There is no one else in your family group yet.", screen);
        }

        [Theory]
        [InlineData(PermissionStatus.Denied, "Please allow location access so your family can see where you are.")]
        [InlineData(PermissionStatus.Granted, "Please allow location access or turn on location services, then try again.")]
        public void PanicWithoutPermissionOrFixIsNotSent(PermissionStatus permission, string message)
        {
            using var app = AppRun.Start(joinedAs: AppRun.AnnaId, start: false);
            // Permission is set before start. Denied covers a missing permission. Granted covers a
            // device with permission but no fix. Each case gets its own alert text.
            PhoneState.LocationPermission = permission;
            app.Phone.Start(app.Data);
            try
            {
                app.WaitFor("Cara");
                var screen = app.Do("tap Panic", "screen");
                Assert.Contains("alert: Panic failed", screen);
                Assert.Contains("message: " + message, screen);
                // After OK, the home page keeps a location message on screen.
                Assert.Contains("message: Please allow location access or turn on location services", app.Do("answer OK", "screen"));
                // Nothing was queued for BenId.
                Assert.DoesNotContain("Panic!", app.Get(BenNotifications));
            }
            finally
            {
                StopTracking();
            }
        }

        [Theory]
        [InlineData("DeviceId", "not-a-guid", "You have been logged out. Please join your family again.")]
        [InlineData("FamilyId", "not-a-guid", "You have been logged out. Please join your family again.")]
        [InlineData(null, null, "You have been removed from your family group.")]
        public void SignedOutDeviceIsSentToJoinWithItsCode(string key, string value, string message)
        {
            using var app = AppRun.Start(joinedAs: AppRun.AnnaId, start: false);
            // A non-GUID value under DeviceId or FamilyId spoils the stored identity. A null key
            // instead removes this device on the server. Both cases end at a "Sorry" alert with
            // their own message.
            if (key != null)
            {
                Preferences.Set(key, value);
            }
            else
            {
                RemoveFromServer(AppRun.AnnaId);
            }
            app.Phone.Start(app.Data);
            Assert.Contains("message: " + message, app.WaitFor("alert: Sorry"));
            var screen = app.Do("answer OK", "screen");
            Assert.Contains("(JoinFamilyPage)", screen);
            // The join page is filled with the family code, while the stored device id and the
            // joined flag are cleared.
            Assert.Contains("entry: ABC234", screen);
            Assert.Null(Preferences.Get("DeviceId", null));
            Assert.False(Preferences.Get("JoinedFamily", false));
        }

        [Theory]
        [InlineData(null, "Location not shared", "")]
        [InlineData(-30.0, "Unknown location", "Not seen today")]
        [InlineData(-2.0, "Near Elm Street", "Since {0:HH:mm}")]
        public void DeviceLabelsFollowTheAgeOfTheFix(double? hours, string location, string time)
        {
            // A null hours value means no fix at all. Thirty hours ago is older than a day, and
            // two hours ago is recent.
            var readTime = hours.HasValue ? DateTime.UtcNow.AddHours(hours.Value) : (DateTime?)null;
            var device = new DeviceModel { Place = "Elm Street", LocationReadTime = readTime };
            Assert.Equal(location, device.LocationLabel);
            // For the recent case the expected label is the local read time as hours and minutes.
            // The other formats have no placeholder, so string.Format returns them unchanged.
            Assert.Equal(string.Format(time, readTime?.ToLocalTime()), device.TimeLabel);
            // Directions are offered only for the recent fix.
            Assert.Equal(hours == -2.0, device.ShowDirections);
        }

        /// <summary>
        /// The boundaries are: above 70 is green, 41 to 70 is orange, 40 and below is red, and no
        /// level is black.
        /// </summary>
        [Theory]
        [InlineData(null, "Black")]
        [InlineData(71, "Green")]
        [InlineData(70, "Orange")]
        [InlineData(41, "Orange")]
        [InlineData(40, "Red")]
        public void BatteryColourByLevel(int? level, string colour)
        {
            // The expected colour is read by name from Color's static fields, which lets the test
            // data stay strings.
            var expected = typeof(Xamarin.Forms.Color).GetField(colour).GetValue(null);
            Assert.Equal(expected, new DeviceModel { BatteryLevel = level }.BatteryColour);
        }

        [Fact]
        public void RegionCentresOnThePinsAndSpansTheirDiagonal()
        {
            // With no positions, the region falls back to the origin and a radius of 10000.
            var (empty, emptyRadius) = DistanceCalculator.CalculateRegion(Enumerable.Empty<Position>());
            Assert.Equal(new Position(0, 0), empty);
            Assert.Equal(10000, emptyRadius);

            var (centre, radius) = DistanceCalculator.CalculateRegion(new[] { new Position(0, 0), new Position(2, 0), new Position(1, 1) });
            // The centre is the middle of the bounding box: (0 + 2) / 2 = 1 and (0 + 1) / 2 = 0.5.
            // The inner point (1,1) does not move it.
            Assert.Equal(new Position(1, 0.5), centre);
            // The great-circle diagonal of the box (0,0)-(2,1) on a 3956-mile earth.
            Assert.Equal(154.4, radius, 1);
        }
    }
}
