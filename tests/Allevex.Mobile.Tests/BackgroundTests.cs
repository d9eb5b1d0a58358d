using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Allevex.Mobile.Droid.Services.Location;
using Allevex.Mobile.Droid.Services.PushNotification;
using Allevex.Mobile.Services.Firebase;
using Allevex.Mobile.Services.Http;
using Allevex.Mobile.Services.Locations;
using Allevex.Mobile.Settings;
using Android.App;
using Firebase.Analytics;
using Newtonsoft.Json.Linq;
using Plugin.InAppBilling;
using Xamarin.Essentials;
using Xunit;

namespace Allevex.Mobile.Tests
{
    /// <summary>Background tracking, push messages, analytics and reports.</summary>
    public class BackgroundTests
    {
        [Fact]
        public void HomeTracksInTheForegroundAndAFixThatCouldNotBeSentGoesWithTheNextSync()
        {
            using var app = StartAnna("Baker Street");
            try
            {
                // Exactly one Android location service must be running, and it must show its
                // foreground notification while it tracks.
                var service = PhoneSystem.Services.OfType<AndroidLocationService>().Single();
                Assert.Equal("Location sharing is on", service.ForegroundNotification.Text);
                // Poll rereads the server's device list until Anna's place is Baker Street,
                // because the first fix is sent in the background after startup.
                var anna = Poll(() => Anna(app), a => (string)a["Place"] == "Baker Street");
                // StartAnna set the phone's battery to 0.42, which reaches the server as the whole
                // percentage 42.
                Assert.Equal(42, (int)anna["BatteryLevel"]);
                Assert.Contains("Baker Street", History(app));

                // The server goes down: the next fix is kept and sent once it is back.
                app.StopServer();
                app.Do("location 51.539 -0.1426 Camden Lock");
                // The Camden Lock fix must still be taken while the server is stopped, even though
                // it cannot be sent yet.
                Assert.NotNull(new LocationTrackerService().GetLocationAsync(GeolocationAccuracy.High).Result);
                // This sync cannot reach the server. The checks after it show two things:
                // restarting the server alone does not send the fix, and the fix was kept rather
                // than dropped.
                new LocationSyncService().SyncLocationsAsync().Wait();
                app.StartServer();
                Assert.DoesNotContain("Camden Lock", History(app));
                // Only the next sync delivers the kept fix.
                new LocationSyncService().SyncLocationsAsync().Wait();
                Assert.Contains("Camden Lock", History(app));
            }
            finally
            {
                // Stops the tracking that the app started, even when an assertion fails, so that
                // it does not keep running into later tests.
                new LocationTrackerService().StopTracking();
            }
        }

        [Fact]
        public void PushGetLocationsSendsAFreshFix()
        {
            using var app = StartAnna("Baker Street");
            try
            {
                // The fix changes first and the push then asks for locations, so Hill School can
                // only reach the server through a fresh fix taken for the push.
                app.Do("location 51.5155 -0.0922 Hill School", "push action=GetLocations");
                Poll(() => Anna(app), a => (string)a["Place"] == "Hill School");
            }
            finally
            {
                new LocationTrackerService().StopTracking();
            }
        }

        [Fact]
        public void PushWithABodyIsShownAndItsLinkOpensTheJoinPage()
        {
            using var app = AppRun.Start(joinedAs: AppRun.AnnaId);
            // Counting first lets the test look only at the notifications this run adds.
            var before = PhoneSystem.Notifications.Count;
            // The join URL sits escaped inside the link parameter, so the app must unwrap it to
            // find the code XYZ789.
            var link = "https://allevex.page.link/?link=" + Uri.EscapeDataString(AppRun.Api + "web/join?code=XYZ789");
            // Only two notifications should appear: the UpdateMap push shows nothing, a message
            // without a title is shown under Allevex, and only the panic push carries the link.
            app.Do("push action=UpdateMap", "push message=Cara is home", $"push title=Panic body=Ben needs help dynamicLink={link}");
            var shown = PhoneSystem.Notifications.Skip(before).Select(n => $"{n.Title}: {n.Text}");
            Assert.Equal(new[] { "Allevex: Cara is home", "Panic: Ben needs help" }, shown);

            // before + 2 opens the second notification added here, the Panic one with the link;
            // with 3 before, the new ones are 4 and 5, and 5 is opened.
            var report = CaptureErrors(() => app.Do($"open {before + 2}"));
            var screen = app.WaitFor("JoinFamilyPage");
            Assert.Contains("entry: XYZ789", screen);
            Assert.Contains("[AppCenter] event JoinFamily {type=applink}", report);
        }

        [Fact]
        public void NewTokenIsSentWhenTheDeviceIsCreated()
        {
            using var app = AppRun.Start();
            // Cleared after startup and before joining, so the assertion below sees only the
            // events of this join.
            FirebaseAnalytics.Logged.Clear();
            // The token arrives before the device exists, so it must be held and sent with the new
            // device.
            app.Do("token tok-42", "tap Join your family", "type Enter your group code = ABC234",
                "tap Your family group", "type Enter your name = Dan", "tap Confirm");
            app.WaitFor("HomePage");
            var dan = Devices(app).Single(d => (string)d["Name"] == "Dan");
            Assert.Equal("tok-42", (string)dan["PushRegistrationId"]);
            Assert.Contains($"device_created {{deviceId={dan["Id"]}, familyId={AppRun.FamilyId}}}", Logged());
        }

        [Fact]
        public void PagesLogTheirScreensAndTheAppLogsWhatIsTapped()
        {
            // Cleared before the app starts, because the home screen_view is logged at startup and
            // would be lost if the log were cleared afterwards.
            FirebaseAnalytics.Logged.Clear();
            using var app = StartAnna("Baker Street");
            try
            {
                // Each of these steps maps to an event checked below: Panic gives panic_tapped,
                // Share gives shared_code with the family code, and detailsicon gives
                // view_device_tapped.
                app.Do("tap Panic", "answer OK", "tap Invite family", "tap Share", "back", "tap detailsicon");
                app.WaitFor("LocationHistoryPage");
                app.Do("back", "tap Places", "tap Add");
                app.WaitFor("PlaceEditPage");
                var logged = Logged();
                Assert.Contains("screen_view {screen_name=home, screen_class=HomeViewModel}", logged);
                Assert.Contains("panic_tapped {}", logged);
                Assert.Contains("screen_view {screen_name=share_family_code, screen_class=ShareFamilyCodeViewModel}", logged);
                Assert.Contains("shared_code {code=ABC234}", logged);
                Assert.Contains("view_device_tapped {}", logged);
                Assert.Contains("screen_view {screen_name=location_history, screen_class=LocationHistoryViewModel}", logged);
                Assert.Contains("screen_view {screen_name=place_edit, screen_class=PlaceEditViewModel}", logged);
            }
            finally
            {
                new LocationTrackerService().StopTracking();
            }
        }

        [Fact]
        public void PurchasesAreLoggedAndAFailedOneReported()
        {
            using var app = AppRun.Start();
            FirebaseAnalytics.Logged.Clear();
            // The first purchase is tried before the product is marked paid, so the store throws
            // PaymentInvalid. The app must report the exception and log in_app_purchase_failed.
            var report = CaptureErrors(() => app.Do("permission granted", "tap Join now", "type Enter email = ann@example.com",
                "type Enter a Password = secret123", "tap Join Now", "tap Join now", "answer OK"));
            Assert.Contains("[AppCenter] error InAppBillingPurchaseException", report);
            Assert.Contains("in_app_purchase_failed {}", Logged());

            app.Do("tap Join now");
            app.WaitFor("(PackagesPage)");
            // The product is marked paid only after the failure has been checked, so the next tap
            // succeeds and moves on to naming the device.
            CrossInAppBilling.MarkPaid("allevex_family_monthly");
            app.Do("tap Join now");
            app.WaitFor("(NameDevicePage)");
            Assert.Contains("in_app_purchase {}", Logged());
        }

        [Fact]
        public void AppCenterReceivesHttpFailures()
        {
            // start: false lets the server be stopped before the app makes its first request.
            using var app = AppRun.Start(joinedAs: AppRun.AnnaId, start: false);
            app.StopServer();
            var report = CaptureErrors(() => app.Phone.Start(app.Data));
            // The report must name HttpService and the device URL that failed, and the app must
            // show an error alert.
            Assert.Matches(@"\[AppCenter\] error HttpRequestException: .* \{Where=HttpService, Url=" + Regex.Escape(AppRun.Api) + "api/Device", report);
            Assert.Contains("alert: Error", app.Screen);
        }

        [Fact]
        public void AFailedMemberBuildIsReportedAndTheMemberStillListed()
        {
            using var app = StartAnna("Baker Street", start: false);
            // The phone cannot open the app's database, so this device's own fix fails.
            Directory.CreateDirectory(Path.Combine(app.Data, "appdata", "allevex.db3"));
            try
            {
                var report = CaptureErrors(() => app.Phone.Start(app.Data));
                Assert.Contains($"[AppCenter] error SQLiteException: Could not open database file: {app.Data}/appdata/allevex.db3 (CannotOpen) {{Where=BuildDeviceAsync, DeviceId={AppRun.AnnaId}}}", report);
                // Waiting for Cara's row means the list has been built, and Anna must still be in
                // it despite her failed build.
                Assert.Contains("| Anna |", app.WaitFor("| Cara |"));
            }
            finally
            {
                new LocationTrackerService().StopTracking();
            }
        }

        [Fact]
        public void TokenIsKeptOnlyWhenItChangesAndSurvivesClear()
        {
            // A fresh data folder gives a phone with no stored token, so the first t1 counts as a
            // change.
            PhoneState.DataFolder = Directory.CreateTempSubdirectory("allevex-phone").FullName;
            var service = new FirebasePushNotificationService();
            // t1, t1 again, then t2 gives two changes, which is why two registration events are
            // expected.
            var report = CaptureErrors(() =>
            {
                service.OnNewToken("t1");
                service.OnNewToken("t1");
                service.OnNewToken("t2");
            });
            Assert.Equal(2, Regex.Matches(report, "event RegisteredForRemoteNotifications").Count);

            var settings = new AllevexSettings { DeviceId = AppRun.AnnaId };
            // Clear must empty the device id but keep the push token t2 stored above.
            settings.Clear();
            Assert.Equal("", settings.DeviceId);
            Assert.Equal("t2", settings.PushNotificationId);
        }

        /// <summary>
        /// The rows show the rules: lower case, spaces and characters such as ! become underscores,
        /// a blank or null name becomes unknown, and names are cut to 40 characters, as in the last
        /// row.
        /// </summary>
        [Theory]
        [InlineData("panic tapped", "panic_tapped")]
        [InlineData("Join Family!", "join_family_")]
        [InlineData("  ", "unknown")]
        [InlineData(null, "unknown")]
        [InlineData("a very long event name that goes on and on", "a_very_long_event_name_that_goes_on_and_")]
        public void EventNamesAreFirebaseSafe(string name, string expected)
        {
            Assert.Equal(expected, FirebaseHelper.FormatEventId(name));
        }

        /// <summary>
        /// A link counts as found when it carries any utm parameter, even only utm_campaign. A link
        /// with other query parameters, or an empty string, finds none.
        /// </summary>
        [Theory]
        [InlineData("https://a.example/join?utm_source=mail&utm_medium=email&utm_campaign=spring", "mail", "email", "spring", true)]
        [InlineData("https://a.example/join?utm_campaign=spring", null, null, "spring", true)]
        [InlineData("https://a.example/join?code=ABC234", null, null, null, false)]
        [InlineData("", null, null, null, false)]
        public void UtmParametersAreReadFromTheLink(string url, string source, string medium, string campaign, bool found)
        {
            var utm = FirebaseHelper.GetUtmParams(url);
            Assert.Equal((source, medium, campaign, found), (utm.Source, utm.Medium, utm.Campaign, utm.ParamsFound));

            // new Uri throws on an empty string, so the Uri overload, which fills the model and
            // returns found, is checked only for real links.
            if (url.Length > 0)
            {
                var model = new UserAttributionModel();
                Assert.Equal(found, FirebaseHelper.GetUtmParams(new Uri(url), model));
                Assert.Equal((source, medium, campaign), (model.UtmSource, model.UtmMedium, model.UtmCampaign));
            }
        }

        /// <summary>
        /// Success is exactly 200 to 299: 299 passes and 300 (MultipleChoices) fails.
        /// </summary>
        [Theory]
        [InlineData(HttpStatusCode.OK, true)]
        [InlineData(HttpStatusCode.NoContent, true)]
        [InlineData((HttpStatusCode)299, true)]
        [InlineData(HttpStatusCode.MultipleChoices, false)]
        [InlineData(HttpStatusCode.NotFound, false)]
        [InlineData(HttpStatusCode.RequestTimeout, false)]
        public void OnlyA2xxStatusIsASuccess(HttpStatusCode status, bool success)
        {
            Assert.Equal(success, new ApiResponse { Status = status }.IsSuccess);
        }

        [Fact]
        public void HttpFailuresBecomeMessages()
        {
            // The server runs but the app is not started, so HttpService is exercised on its own.
            using var app = AppRun.Start(start: false);
            var http = new HttpService();
            var account = new { Email = "ann@example.com", Password = "secret123" };
            Assert.True(http.PostJson<string>(AppRun.Api + "auth/account", account).Result.IsSuccess);

            // Creating the same account a second time must give 409, with the server's message
            // passed through.
            var taken = http.PostJson<string>(AppRun.Api + "auth/account", account).Result;
            Assert.Equal(HttpStatusCode.Conflict, taken.Status);
            Assert.Equal("An account with this email already exists", taken.Message);

            var missing = http.GetJson<string>(AppRun.Api + "cdn/profile-pictures/none.png").Result;
            Assert.Equal((HttpStatusCode.NotFound, "Not Found"), (missing.Status, missing.Message));

            app.StopServer();
            // With the server stopped no response arrives at all, and the failure becomes
            // RequestTimeout with a general message.
            var down = http.GetJson<string>(AppRun.Api + "web/terms").Result;
            Assert.Equal((HttpStatusCode.RequestTimeout, "Something went wrong while contacting the server. Please try again."), (down.Status, down.Message));
        }

        // Anna, joined, with location permission and a fix at the place; 42% battery.
        private static AppRun StartAnna(string place, bool start = true)
        {
            // Start is held back so that the battery level is set before the app first reports,
            // which gives the 42 seen in the first test.
            var app = AppRun.StartWithFix(51.5226, -0.1571, place, start: false);
            PhoneState.BatteryLevel = 0.42;
            if (start)
            {
                app.Phone.Start(app.Data);
            }
            return app;
        }

        /// <summary>
        /// The family's devices as the server lists them; Anna picks her entry from it by id.
        /// </summary>
        private static JArray Devices(AppRun app) => JArray.Parse(app.Get($"api/Device?fId={AppRun.FamilyId}"));

        private static JToken Anna(AppRun app) => Devices(app).Single(d => (string)d["Id"] == AppRun.AnnaId);

        /// <summary>
        /// Anna's grouped location history as raw text, which the tests search for place names.
        /// </summary>
        private static string History(AppRun app) => app.Get($"api/Device/location/grouped?fId={AppRun.FamilyId}&dId={AppRun.AnnaId}");

        /// <summary>
        /// Formats each event as name {key=value, ...}, e.g. device_created {deviceId=...,
        /// familyId=...}, the shape the assertions compare. ToList copies Logged first.
        /// </summary>
        private static List<string> Logged() => FirebaseAnalytics.Logged.ToList()
            .Select(e => $"{e.Name} {{{string.Join(", ", e.Parameters.Select(p => $"{p.Key}={p.Value}"))}}}").ToList();

        // What the app writes to standard error (the App Center stand-in) while the action runs.
        private static string CaptureErrors(Action action)
        {
            var old = Console.Error;
            var writer = new StringWriter();
            // Synchronized guards the writer, since the app may write from other threads while the
            // action runs.
            Console.SetError(TextWriter.Synchronized(writer));
            try
            {
                action();
            }
            finally
            {
                // Restored in finally so that a failing action does not leave standard error
                // captured for later tests.
                Console.SetError(old);
            }
            return writer.ToString();
        }

        private static T Poll<T>(Func<T> read, Func<T, bool> done)
        {
            // The assertion turns a value that never met done into a failure that shows the last
            // value read.
            var value = AppRun.Poll(read, done);
            Assert.True(done(value), $"not reached: {value}");
            return value;
        }
    }
}
