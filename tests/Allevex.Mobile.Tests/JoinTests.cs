/*
 * Tests of the first-run flows, starting from the landing page. They cover joining an existing
 * family by typed code or by link, creating an account with Join now, buying the subscription, and
 * naming the device. Each test starts a fresh AppRun. Tests that need preferences, version
 * tracking or permission in place before the first screen pass start: false, point
 * PhoneState.DataFolder at the app's data folder, then start the phone. Screens and alerts are
 * read as text from AppRun, and server state is checked through its API. NameDevice reads the
 * current page's view model, and Status returns only the HTTP status of a GET.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Allevex.Mobile.Styles;
using Allevex.Mobile.ViewModels;
using Plugin.InAppBilling;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace Allevex.Mobile.Tests
{
    /// <summary>
    /// Start, join a family by code or link, join now, subscribe and name the device.
    /// </summary>
    public class JoinTests
    {
        private const string Confirm = "tap Your family group"; // the confirm button shows Join.FamilyConfirm
        /// <summary>
        /// The purchase id that the billing stub is told has been paid.
        /// </summary>
        private const string Product = "allevex_family_monthly";
        /// <summary>
        /// A real image from the repository, used as the profile picture and compared byte for byte
        /// with the copy the server returns.
        /// </summary>
        private static readonly string Picture = Path.Combine(AppRun.Root, "src/Allevex.Mobile.Droid/Resources/drawable/logo.png");

        [Fact]
        public void FirstStartClearsKeptPreferencesAndShowsLanding()
        {
            using var app = AppRun.Start(start: false);
            PhoneState.DataFolder = app.Data;
            // These preferences are set with no launch yet recorded, so the start counts as a
            // first start and the kept FamilyCode is cleared.
            Preferences.Set("JoinedFamily", true);
            Preferences.Set("FamilyCode", AppRun.FamilyCode);
            app.Phone.Start(app.Data);

            var screen = app.Screen;
            Assert.Contains("page: Allevex (LandingPage)", screen);
            Assert.Contains("label: Allevex", screen);
            Assert.Contains("button: Join your family", screen);
            Assert.Contains("button: Join now", screen);
            Assert.Null(Preferences.Get("FamilyCode", null));
            // The app's resources must be the theme class itself.
            Assert.IsType<AllevexTheme>(FormsHost.App.Resources);
        }

        [Fact]
        public void JoinByCodeOpensNameDeviceWithTheCode()
        {
            using var app = AppRun.Start();
            app.Do("tap Join your family", "type Enter your group code = " + AppRun.FamilyCode, Confirm);

            app.WaitFor("(NameDevicePage)");
            // The code typed on the join page must reach the next page's view model.
            Assert.Equal(AppRun.FamilyCode, NameDevice().FamilyCode);
        }

        [Theory]
        [InlineData("ZZZ999")]
        [InlineData("")]
        public void UnknownOrEmptyCodeIsRefusedAndStays(string code)
        {
            using var app = AppRun.Start();
            app.Do("tap Join your family", "type Enter your group code = " + code, Confirm);

            var screen = app.WaitFor("alert: Join device");
            Assert.Contains("message: Your family group can't be joined using the code entered. Please try again or speak to your family.", screen);
            app.Do("answer OK");
            Assert.Contains("(JoinFamilyPage)", app.Screen);
        }

        [Fact]
        public void CodeCheckThatCannotReachTheServerShowsItsError()
        {
            using var app = AppRun.Start();
            // The server is stopped before the code check, so the check fails with the general
            // server error.
            app.StopServer();
            app.Do("tap Join your family", "type Enter your group code = " + AppRun.FamilyCode, Confirm);

            var screen = app.WaitFor("alert: Error");
            Assert.Contains("message: Something went wrong while contacting the server.", screen);
        }

        [Fact]
        public void KeptFamilyCodeFillsTheField()
        {
            using var app = AppRun.Start(start: false);
            PhoneState.DataFolder = app.Data;
            // Track records a launch, so this start is not the first, and the kept FamilyCode
            // survives into the field.
            VersionTracking.Track();
            Preferences.Set("FamilyCode", AppRun.FamilyCode);
            app.Phone.Start(app.Data);

            app.Do("tap Join your family");
            Assert.Contains("entry: ABC234 (Enter your group code)", app.Screen);
        }

        [Fact]
        public void LinkOpensJoinFamilyWithItsCode()
        {
            using var app = AppRun.Start();
            // A link that is not the expected short-link form is ignored, and the landing page
            // stays.
            app.Do("link https://example.com/join?code=ZZZ999");
            Assert.Contains("(LandingPage)", app.Screen);

            // The join address is escaped and nested as the link parameter of the short link, the
            // form the app accepts.
            var deepLink = Uri.EscapeDataString(AppRun.Api + "web/join?code=" + AppRun.FamilyCode);
            app.Do("link https://allevex.page.link/?link=" + deepLink);
            var screen = app.WaitFor("(JoinFamilyPage)");
            Assert.Contains("entry: ABC234 (Enter your group code)", screen);
        }

        [Fact]
        public void JoinNowWarnsWithoutPermissionAndCreatesTheAccount()
        {
            using var app = AppRun.Start();
            app.Do("tap Join now");
            Assert.Contains("message: Because you did not accept locations permissions, this app will not work correctly.", app.WaitFor("alert: Warning"));
            // Without location permission, Join now warns first. The email "dan" is then rejected
            // with the same label that is used for bad passwords.
            app.Do("answer Ok", "type Enter email = dan", "type Enter a Password = secret123", "tap Join Now");
            Assert.Contains("label: Invalid username or password", app.Screen);

            app.Do("type Enter email = dan@example.com", "tap Join Now");
            app.WaitFor("(PackagesPage)");
            // Creating the account stores a reference id, which later server checks use.
            Assert.NotEmpty(Preferences.Get("ReferenceId", ""));
        }

        /// <summary>
        /// A password needs at least seven characters with a letter and a digit. "abc123" has both
        /// but is only six characters long, so it fails on length alone.
        /// </summary>
        [Theory]
        [InlineData("abc1234", true)]
        [InlineData("abcdefg", false)]
        [InlineData("1234567", false)]
        [InlineData("abc123", false)]
        public void PasswordNeedsSevenCharactersWithALetterAndANumber(string password, bool accepted)
        {
            using var app = AppRun.Start();
            // Permission is granted first, so no warning alert comes between the taps.
            PhoneState.LocationPermission = PermissionStatus.Granted;
            app.Do("tap Join now", "type Enter email = dan@example.com", "type Enter a Password = " + password, "tap Join Now");

            var screen = app.Screen;
            Assert.Equal(accepted, screen.Contains("(PackagesPage)"));
            Assert.Equal(accepted, !screen.Contains("Invalid username or password"));
        }

        [Fact]
        public void ClickHereOpensJoinFamily()
        {
            using var app = AppRun.Start();
            PhoneState.LocationPermission = PermissionStatus.Granted;
            app.Do("tap Join now", "tap Click here");
            app.WaitFor("(JoinFamilyPage)");
        }

        [Fact]
        public void KeptReferenceIdGoesStraightToPackages()
        {
            using var app = AppRun.Start(start: false);
            PhoneState.DataFolder = app.Data;
            VersionTracking.Track();
            // A kept ReferenceId makes Join now skip the account form and go straight to packages.
            Preferences.Set("ReferenceId", "0123456789abcdef");
            PhoneState.LocationPermission = PermissionStatus.Granted;
            app.Phone.Start(app.Data);

            app.Do("tap Join now");
            app.WaitFor("(PackagesPage)");
        }

        [Fact]
        public void UnpaidPurchaseShowsTheErrorAndReturnsToLanding()
        {
            using var app = AppRun.Start();
            var screen = ToPackages(app);
            Assert.Contains("label: Allevex Family", screen);
            Assert.Contains("label: £3.99 GBP", screen);
            // Terms and Privacy ask the phone to open web pages, which appear on screen as "asked:
            // open" lines.
            screen = app.Do("tap Terms", "tap Privacy", "screen");
            Assert.Contains($"asked: open {AppRun.Api}web/terms", screen);
            Assert.Contains($"asked: open {AppRun.Api}web/policy", screen);

            // The billing stub was not marked paid, so the purchase is refused.
            app.Do("tap Join now");
            Assert.Contains("message: Payment seems to be invalid, please try again.", app.WaitFor("alert: Error"));
            app.Do("answer OK");
            app.WaitFor("(LandingPage)");
            // Nothing was verified with the server: the account has no family group.
            Assert.Equal(HttpStatusCode.NotFound, Status("api/DeviceGroup?referenceId=" + Preferences.Get("ReferenceId", "")));
        }

        [Fact]
        public void PaidPurchaseIsVerifiedAndOpensNameDeviceWithTheGroupCode()
        {
            using var app = AppRun.Start();
            ToPackages(app);
            // Marking the product paid before the tap lets the purchase go through and be checked
            // with the server.
            CrossInAppBilling.MarkPaid(Product);
            app.Do("tap Join now");
            app.WaitFor("(NameDevicePage)");

            var group = app.Get("api/DeviceGroup?referenceId=" + Preferences.Get("ReferenceId", ""));
            // The group code is read from the server's JSON, so the expected value never depends
            // on the app.
            var code = Newtonsoft.Json.Linq.JObject.Parse(group)["Code"].ToString();
            Assert.Equal(code, NameDevice().FamilyCode);
            Assert.Contains(code, Preferences.Get("DeviceGroup", ""));
        }

        [Fact]
        public async Task NamedDeviceJoinsTheFamilyAndOpensHomeAtEachStart()
        {
            using var app = AppRun.Start();
            app.Do("tap Join your family", "type Enter your group code = " + AppRun.FamilyCode, Confirm);
            app.WaitFor("(NameDevicePage)");
            app.Do("photo " + Picture, "tap Choose picture", "type Enter your name = Dan", "tap Confirm");

            app.WaitFor("(HomePage)");
            Assert.Contains("\"Name\":\"Dan\"", app.Get("api/Device?fId=" + AppRun.FamilyId));
            var deviceId = Preferences.Get("DeviceId", "");
            Assert.Equal(AppRun.FamilyId, Preferences.Get("FamilyId", ""));
            Assert.Equal("Dan", Preferences.Get("DeviceName", ""));
            Assert.Equal(AppRun.FamilyCode, Preferences.Get("FamilyCode", ""));
            // The invitation link holds the code inside an escaped URL, with "=" written as %3D.
            Assert.Contains("code%3DABC234", Preferences.Get("InvitationLink", ""));
            using (var http = new HttpClient())
            {
                // The server keeps the picture under the device id, with a resized name. The bytes
                // must still equal the original file.
                var served = await http.GetByteArrayAsync($"{AppRun.Api}cdn/profile-pictures/{deviceId}-100x100-resized.png");
                Assert.Equal(File.ReadAllBytes(Picture), served);
            }

            // Restarting with the same data folder must go straight to the home page.
            app.Phone.Stop();
            app.Phone.Start(app.Data);
            app.WaitFor("(HomePage)");
        }

        [Fact]
        public void RefusedDeviceShowsTheServerMessageAndStays()
        {
            using var app = AppRun.Start();
            // The family already has three members, so three extra devices make six and this
            // phone's join is refused.
            for (var i = 0; i < 3; i++)
            {
                AppRun.Send(HttpMethod.Post, "api/Device", "{\"FamilyCode\":\"ABC234\",\"Name\":\"Extra\"}");
            }
            app.Do("tap Join your family", "type Enter your group code = " + AppRun.FamilyCode, Confirm);
            app.WaitFor("(NameDevicePage)");
            app.Do("photo " + Picture, "tap Take picture", "type Enter your name = Dan", "tap Confirm");

            var screen = app.WaitFor("alert: Error");
            Assert.Contains("message: This family is full (6 devices)", screen);
            app.Do("answer OK");
            Assert.Contains("(NameDevicePage)", app.Screen);
            // A failed join leaves the joined flag unset.
            Assert.False(Preferences.Get("JoinedFamily", false));
        }

        /// <summary>
        /// Grants permission to skip the warning, creates an account with a valid email and
        /// password, and waits for the price on the packages page.
        /// </summary>
        private static string ToPackages(AppRun app)
        {
            PhoneState.LocationPermission = PermissionStatus.Granted;
            app.Do("tap Join now", "type Enter email = dan@example.com", "type Enter a Password = secret123", "tap Join Now");
            return app.WaitFor("£3.99");
        }

        private static NameDeviceViewModel NameDevice()
        {
            NameDeviceViewModel viewModel = null;
            // The BindingContext is read on the Forms thread, and the captured value is returned
            // after Invoke.
            FormsHost.Invoke(() => viewModel = (NameDeviceViewModel)FormsHost.CurrentPage.BindingContext);
            return viewModel;
        }

        private static HttpStatusCode Status(string path)
        {
            using var http = new HttpClient();
            // GetAsync does not throw on a 404, so a missing group comes back as a status code.
            return http.GetAsync(AppRun.Api + path).Result.StatusCode;
        }
    }
}
