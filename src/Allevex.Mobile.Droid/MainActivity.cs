/*
 * Android entry activity: it starts Essentials, Forms and Forms maps, registers the Android
 * versions of shared services with DependencyService, creates the push notification channel and
 * then loads the Forms App. A "ServiceStarted" message from shared code starts the foreground
 * location service. The launch intent and any later intent are checked for a dynamic-link extra,
 * which becomes an app-link request to the Forms app.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Allevex.Mobile.Droid.Services.Firebase;
using Allevex.Mobile.Droid.Services.Location;
using Allevex.Mobile.Droid.Services.Payment;
using Allevex.Mobile.Droid.Services.PushNotification;
using Allevex.Mobile.Services.Firebase;
using Allevex.Mobile.Services.Locations.Messages;
using Allevex.Mobile.Services.PushNotification;
using Xamarin.Forms;

namespace Allevex.Mobile.Droid {
    /// <summary>
    /// SingleTop makes a notification tap, while this activity is on top, arrive in OnNewIntent
    /// instead of creating a second instance.
    /// </summary>
    [Activity(Label = "Allevex", MainLauncher = true, LaunchMode = LaunchMode.SingleTop)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity {
        protected override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);

            global::Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            global::Xamarin.FormsMaps.Init(this, savedInstanceState);

            // The shared code resolves these Droid services; they must be registered before the App is created.
            DependencyService.Register<IFirebaseAnalyticsService, FirebaseAnalyticsService>();
            DependencyService.Register<IFirebaseDynamicLinkReceiver, FirebaseDynamicLinkService>();
            DependencyService.Register<IFirebaseDynamicLinkBuilder, FirebaseDynamicLinkService>();
            DependencyService.Register<Plugin.InAppBilling.IInAppBillingVerifyPurchase, InAppBillingVerifyPurchase>();

            // The channel is created before the app loads, so it exists before the app posts any
            // notification.
            new FirebasePushNotificationService().RegisterPushNotificationChannel((NotificationManager) GetSystemService(NotificationService));

            // Home asks for Android tracking with this message; it runs in the foreground location service.
            MessagingCenter.Subscribe<StartServiceMessage>(this, "ServiceStarted", message => {
                StartForegroundService(new Intent(this, typeof(AndroidLocationService)));
            });

            // Must follow the registrations above, and must come before SendDynamicLink, which
            // goes through Application.Current.
            LoadApplication(new App());
            SendDynamicLink(Intent);
        }

        protected override void OnNewIntent(Intent intent) {
            base.OnNewIntent(intent);
            SendDynamicLink(intent);
        }

        // A tapped notification carries its dynamic link as an extra; it goes to the app-link handling.
        void SendDynamicLink(Intent intent) {
            var link = intent?.GetStringExtra(NotificationProperties.DynamicLink);
            if (!string.IsNullOrEmpty(link)) {
                // new Uri throws UriFormatException when the extra is relative or malformed.
                Xamarin.Forms.Application.Current.SendOnAppLinkRequestReceived(new Uri(link));
            }
        }
    }
}
