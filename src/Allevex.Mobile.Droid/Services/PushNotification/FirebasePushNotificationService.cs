/*
 * Receives Firebase Cloud Messaging tokens and messages and turns messages into system
 * notifications. A new token is saved to settings only when it differs from the stored one. Each
 * message first goes to NotificationReceiveService with its action and source device. If it has
 * text, it is then shown as a notification whose tap opens MainActivity with any dynamic link
 * attached. From API 26 the notification is built and posted for the channel named by
 * PrimaryChannelId, which RegisterPushNotificationChannel creates.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Allevex.Mobile.Services.PushNotification;
using Allevex.Mobile.Settings;
using Firebase.Messaging;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json.Linq;

namespace Allevex.Mobile.Droid.Services.PushNotification {
    [IntentFilter(new[]{"com.google.firebase.MESSAGING_EVENT"})]
    [IntentFilter(new[]{"com.google.firebase.INSTANCE_ID_EVENT"})]
    [Service]
    public class FirebasePushNotificationService : FirebaseMessagingService {
        // One generator supplies both the pending-intent request codes and the notification ids.
        private readonly Random _random = new Random();
        // Shared by RegisterPushNotificationChannel and BuildNotification. On API 26 and above, a
        // notification posted to a channel id that was never created is not shown.
        public const string PrimaryChannelId = "default";
        private NotificationManager _manager;

        public override void OnNewToken(string token) {
            base.OnNewToken(token);

            var settings = new AllevexSettings();
            
            // Check if the token has changed
            if (settings.PushNotificationId != token) {
                // Tracked only on a change, so a token that is delivered again does not count as a
                // new registration.
                Analytics.TrackEvent("RegisteredForRemoteNotifications");
                settings.PushNotificationId = token;
            }
        }

        private string GetNotificationProperty(RemoteMessage msg, string property) {
            return msg.Data.TryGetValue(property, out var str) ? str : null;
        }

        // Processing runs for every message, even those that end up showing nothing, such as data
        // messages without a body.
        public override void OnMessageReceived(RemoteMessage message) {
            new NotificationReceiveService().ProcessNotification(new NotificationReceiveModel() {
                Action = GetNotificationProperty(message, NotificationProperties.Action),
                SourceDeviceId = GetNotificationProperty(message, NotificationProperties.SourceDeviceId)
            });

            string body;
            string title;
            // A notification payload supplies both title and body; otherwise the body comes from
            // the data key "message" and the title is fixed.
            if (message.GetNotification() != null) {
                body = message.GetNotification().Body;
                title = message.GetNotification().Title;
            }
            else { //When in BG iOS and Android take the message from Here
                body = GetNotificationProperty(message, "message");
                title = "Allevex";
            }
            
            // A missing or blank body, such as a data message that carries only an action, shows
            // nothing.
            if (string.IsNullOrWhiteSpace(body)) {
                return;
            }
            
            var dynamicLink = GetNotificationProperty(message, NotificationProperties.DynamicLink);
            
            ShowNotification(title, body, dynamicLink);
        }

        private void ShowNotification(string messageTitle, string messageBody, string dynamicLink) {
            PendingIntent pendingIntent = BuildNotificationTapIntent(dynamicLink);
            Notification notification = BuildNotification(messageTitle, messageBody, pendingIntent);
            SendNotification(notification);
        }

        private PendingIntent BuildNotificationTapIntent(string dynamicLink) {
            // SingleTop lets a MainActivity already at the top of the stack receive the intent
            // instead of a second copy being created.
            var intent = new Intent(this, typeof(MainActivity));
            intent.PutExtra(NotificationProperties.DynamicLink, dynamicLink);
            intent.AddFlags(ActivityFlags.SingleTop);

            // OneShot lets this intent be sent only once. A request code of its own keeps this
            // notification's extras apart from those of any other shown at the same time.
            return PendingIntent.GetActivity(this, _random.Next(), intent, PendingIntentFlags.OneShot);
        }

        // Fetched once and then cached; SendNotification uses it only on API 26 and above.
        private NotificationManager Manager {
            get {
                if (_manager == null) {
                    _manager = (NotificationManager) GetSystemService(NotificationService);
                }

                return _manager;
            }
        }

        public void RegisterPushNotificationChannel(NotificationManager manager) {
            // Major version below 26 does not support push notification channels
            if (Build.VERSION.SdkInt < BuildVersionCodes.O) {
                return;
            }

            var alarmSound = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
            // The channel plays the default notification sound with alarm usage and vibrates. From
            // API 26, these channel settings rather than the builder decide sound and vibration.
            var alarmAttributes = new AudioAttributes.Builder().SetUsage(AudioUsageKind.Alarm).Build();

            var channel = new NotificationChannel(PrimaryChannelId, "Default", NotificationImportance.Default) {
                LightColor = (int) Color.Green,
                LockscreenVisibility = NotificationVisibility.Public
            };

            channel.SetSound(alarmSound, alarmAttributes);
            channel.EnableVibration(true);

            manager.CreateNotificationChannel(channel);
        }

        private Notification BuildNotification(string title, string body, PendingIntent intent) {
            // Below API 26 there are no channels, so the defaults and the sound are set on the
            // builder itself.
            if (Build.VERSION.SdkInt < BuildVersionCodes.O) {
                var alarmSound = RingtoneManager.GetDefaultUri(RingtoneType.Notification);

                return new Notification.Builder(ApplicationContext)
                    .SetDefaults(NotificationDefaults.All)
                    .SetContentTitle(title)
                    .SetContentText(body)
                    .SetStyle(new Notification.BigTextStyle().SetSummaryText(body))
                    .SetSmallIcon(Resource.Drawable.notif)
                    .SetLargeIcon(BitmapFactory.DecodeResource(Resources, Resource.Drawable.notifiLogo))
                    .SetAutoCancel(true)
                    .SetSound(alarmSound)
                    .SetContentIntent(intent)
                    .Build();
            }

            return new Notification.Builder(ApplicationContext, PrimaryChannelId)
                .SetContentTitle(title)
                .SetContentText(body)
                .SetStyle(new Notification.BigTextStyle().SetSummaryText(body))
                .SetSmallIcon(Resource.Drawable.notif)
                .SetLargeIcon(BitmapFactory.DecodeResource(Resources, Resource.Drawable.notifiLogo))
                .SetAutoCancel(true)
                .SetContentIntent(intent)
                .Build();
        }

        private void SendNotification(Notification notification) {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O) {
                // Each notification gets a random id, so a new one usually appears beside earlier
                // ones rather than replacing them.
                NotificationManager.FromContext(this).Notify(_random.Next(), notification);
            }
            else {
                Manager.Notify(_random.Next(), notification);
            }
        }
    }
}
