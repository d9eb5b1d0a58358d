/*
 * Bootstraps the Xamarin.Forms app: the constructor starts crash and analytics reporting, picks a
 * theme from configuration, registers dependencies, builds the Shell and its named routes, and
 * sends users who already joined a family straight to the home page. On the very first launch,
 * OnStart wipes stored preferences before recording version tracking, which is why the
 * constructor's joined-family check ignores that launch. OnResume relays to a static event.
 * Incoming app links are resolved through a platform dynamic-link receiver, and their "code" query
 * value is handed to the join-family page, with any failure reported instead of thrown.
 */
using Allevex.Mobile.Config;
using Allevex.Mobile.Services.Firebase;
using Allevex.Mobile.Settings;
using Allevex.Mobile.Styles;
using Allevex.Mobile.Views;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Allevex.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Xamarin.Forms.Application
    {
        public bool AppStarted { get; set; }

        public App()
        {
            InitializeComponent();

            // Runs first so that failures during theme, dependency or Shell setup are already
            // reported.
            StartGlobalExceptionHandling();

            if (ConfigContainer.Instance.Theme == "NinjaLocator")
                Resources = new NinjaTheme();
            else
                Resources = new AllevexTheme();

            RegisterDependencies.Register();

            MainPage = new AppShell();

            // These names let GoToAsync push the pages by route, such as the JoinFamilyPage route
            // that app-link handling below navigates to.
            Routing.RegisterRoute("JoinFamilyPage", typeof(JoinFamilyPage));
            Routing.RegisterRoute("PackagesPage", typeof(PackagesPage));
            Routing.RegisterRoute("JoinNowPage", typeof(JoinNow));
            Routing.RegisterRoute("NameDevicePage", typeof(NameDevicePage));
            Routing.RegisterRoute("LocationHistoryPage", typeof(LocationHistoryPage));
            Routing.RegisterRoute("ShareFamilyCodePage", typeof(ShareFamilyCodePage));
            Routing.RegisterRoute("PermissionRequestPage", typeof(PermissionRequestPage));
            Routing.RegisterRoute("SettingsPage", typeof(SettingsPage));
            Routing.RegisterRoute("NotificationsPage", typeof(NotificationsPage));
            Routing.RegisterRoute("PlaceEditPage", typeof(PlaceEditPage));
            Routing.RegisterRoute("PlacesPage", typeof(PlacesPage));

            var allevexSettings = new AllevexSettings();
            // On the first launch ever, OnStart clears kept preferences, so they do not count.
            if (allevexSettings.JoinedFamily && !VersionTracking.IsFirstLaunchEver)
            {
                // The "///" prefix makes this an absolute route, so HomePage replaces the current
                // navigation stack.
                Shell.Current.GoToAsync("///HomePage");
                return;
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (VersionTracking.IsFirstLaunchEver)
            {
                Preferences.Clear();
            }
            // Tracking is recorded only after the first-launch check above has acted on it.
            VersionTracking.Track();
        }

        public delegate void OnAppResumedHandler(object sender);
        /// <summary>
        /// Static, so listeners can subscribe without holding the App instance, and they stay
        /// subscribed until they remove their handler.
        /// </summary>
        public static event OnAppResumedHandler OnAppResumed;

        protected override void OnResume()
        {
            base.OnResume();
            // The null-conditional call skips raising the event when nobody has subscribed.
            OnAppResumed?.Invoke(this);
        }

        private void StartGlobalExceptionHandling()
        {
            var appCenter = ConfigContainer.Instance.AppCenter;

            // The secret string combines both platform secrets in the "android=…;ios=…" form, so
            // one start call covers either platform.
            var key = $"android={appCenter.AndroidSecret};ios={appCenter.IosSecret}";
            AppCenter.Start(key, typeof(Analytics), typeof(Crashes));


            // Exceptions that reach the app domain are sent to crash reporting, and faulted tasks
            // whose exceptions were never observed are sent there too.
            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
            {
                Crashes.TrackError((Exception)e.ExceptionObject);
            };

            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += (s, e) =>
            {
                Crashes.TrackError(e.Exception);
            };
        }


        /// <summary>
        /// Because this is async void, no caller can catch its exceptions, so the body reports
        /// every failure itself through the catch below.
        /// </summary>
        protected override async void OnAppLinkRequestReceived(Uri uri)
        {
            base.OnAppLinkRequestReceived(uri);
            try
            {
                Analytics.TrackEvent("OnAppLinkRequestReceived", new Dictionary<string, string>() { { "Uri", uri.ToString() } });

                var dynamicLinkResolver = DependencyService.Get<IFirebaseDynamicLinkReceiver>();

                if (dynamicLinkResolver == null)
                {
                    throw new Exception("dynamicLinkResolver is null");
                }

                var result = await dynamicLinkResolver.GetDeeplink(uri);
                // Links that do not resolve are dropped silently, while a missing deep link or
                // query throws into the catch so it gets logged with the URI.
                if (!result.IsSuccess) return;

                if (result.DeepLink == null)
                {
                    throw new Exception("finalLink.DeepLink is null");
                }

                var queryParams = HttpUtility.ParseQueryString(result.DeepLink.Query);
                if (queryParams == null)
                {
                    throw new Exception("queryParams is null");
                }

                // If the link has no code parameter, the value is empty. For example, "?code=AB12"
                // gives "familyCode=AB12", and with no code the route ends in "familyCode=".
                var familyCode = queryParams.Get("code") ?? "";

                await Shell.Current.GoToAsync($"///LandingPage/JoinFamilyPage?familyCode=" + familyCode);

                // Logged only when navigation completed without throwing.
                Analytics.TrackEvent("JoinFamily", new Dictionary<string, string> { { "type", "applink" } });

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { "Where", "OnAppLinkRequestReceived" }, { "Uri", uri.ToString() } });
            }
        }
    }
}
