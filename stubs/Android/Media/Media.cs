// Stands in for Android.Media: RingtoneManager and AudioAttributes (the default notification sound and how it plays).
namespace Android.Media
{
    public enum RingtoneType
    {
        Notification = 2
    }

    public enum AudioUsageKind
    {
        Alarm = 4
    }

    public static class RingtoneManager
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type)
        {
            // Ignores the type and returns one fixed URI. Android looks up the setting for that
            // type.
            return Android.Net.Uri.Parse("content://settings/system/notification_sound");
        }
    }

    public class AudioAttributes : Java.Lang.Object
    {
        public AudioUsageKind Usage { get; private set; }

        public class Builder : Java.Lang.Object
        {
            readonly AudioAttributes _attributes = new AudioAttributes();

            public Builder SetUsage(AudioUsageKind usage)
            {
                _attributes.Usage = usage;
                return this;
            }

            public AudioAttributes Build() => _attributes;
        }
    }
}
