using Android.App;
using Allevex.Mobile.Droid.Services.PushNotification;

namespace Allevex.Mobile.Droid.Services.Location {
    /// <summary>
    /// The notification shown while the location service runs in the foreground.
    /// </summary>
    public class NotificationHelper {
        public Notification ReturnNotif() {
            return new Notification.Builder(Android.App.Application.Context, FirebasePushNotificationService.PrimaryChannelId)
                .SetContentTitle("Allevex")
                .SetContentText("Location sharing is on")
                .SetSmallIcon(Resource.Drawable.notif)
                .Build();
        }
    }
}
