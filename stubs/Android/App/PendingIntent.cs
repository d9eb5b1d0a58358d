// Stands in for Android.App.PendingIntent (an intent the system sends later for the app, e.g. on a notification tap).
using System;
using System.Collections.Generic;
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
        // The live ones: as on Android, asking again with the same request code and an intent equal but
        // for its extras gives the live one back, with the extras it was made with.
        static readonly List<PendingIntent> _live = new List<PendingIntent>();
        readonly int _requestCode;

        PendingIntent(int requestCode, Intent intent, PendingIntentFlags flags)
        {
            _requestCode = requestCode;
            Intent = intent;
            Flags = flags;
        }

        public Intent Intent { get; }

        public PendingIntentFlags Flags { get; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            var live = _live.Find(p => p._requestCode == requestCode && p.Intent.ComponentType == intent.ComponentType
                && p.Intent.Action == intent.Action && p.Intent.Data?.ToString() == intent.Data?.ToString());
            if (live == null)
            {
                live = new PendingIntent(requestCode, intent, flags);
                _live.Add(live);
            }
            return live;
        }

        // A one-shot one is cancelled once sent; a cancelled one starts nothing.
        public void Send()
        {
            if (!_live.Contains(this))
                return;
            if (Flags.HasFlag(PendingIntentFlags.OneShot))
                _live.Remove(this);
            PhoneSystem.StartActivity(Intent);
        }
    }
}
