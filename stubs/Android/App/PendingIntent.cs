// Stands in for Android.App.PendingIntent (an intent the system sends later for the app, e.g. on a notification tap).
using System;
using Android.Content;

namespace Android.App
{
    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000
    }

    public class PendingIntent : Java.Lang.Object
    {
        PendingIntent(Intent intent, PendingIntentFlags flags)
        {
            Intent = intent;
            Flags = flags;
        }

        public Intent Intent { get; }

        public PendingIntentFlags Flags { get; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(intent, flags);
        }

        public void Send()
        {
            PhoneSystem.StartActivity(Intent);
        }
    }
}
