// Stands in for Android.App.NotificationManager and NotificationChannel (posts notifications and keeps channels in PhoneSystem).
using Android.Content;
using Android.Media;

namespace Android.App
{
    public enum NotificationImportance
    {
        Default = 3
    }

    public enum NotificationVisibility
    {
        Public = 1
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }

        public string Name { get; }

        public NotificationImportance Importance { get; }

        public int LightColor { get; set; }

        public NotificationVisibility LockscreenVisibility { get; set; }

        public Android.Net.Uri Sound { get; private set; }

        public AudioAttributes AudioAttributes { get; private set; }

        public bool VibrationEnabled { get; private set; }

        public void SetSound(Android.Net.Uri sound, AudioAttributes audioAttributes)
        {
            Sound = sound;
            AudioAttributes = audioAttributes;
        }

        public void EnableVibration(bool vibration)
        {
            VibrationEnabled = vibration;
        }
    }

    public class NotificationManager : Java.Lang.Object
    {
        /// <summary>
        /// Ignores the context and builds a new manager on each call, where Android returns the
        /// context's notification system service.
        /// </summary>
        public static NotificationManager FromContext(Context context)
        {
            return new NotificationManager();
        }

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            PhoneSystem.AddChannel(channel);
        }

        public void Notify(int id, Notification notification)
        {
            PhoneSystem.Post(id, notification);
        }
    }
}
