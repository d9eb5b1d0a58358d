// Stands in for Android.App.Notification with its Builder and BigTextStyle (what a posted notification shows).
using System;
using Android.Content;
using Android.Graphics;

namespace Android.App
{
    [Flags]
    public enum NotificationDefaults
    {
        All = -1
    }

    public class Notification : Java.Lang.Object
    {
        public string ChannelId { get; private set; }

        public string Title { get; private set; }

        public string Text { get; private set; }

        public Style NotificationStyle { get; private set; }

        public int SmallIcon { get; private set; }

        public Bitmap LargeIcon { get; private set; }

        public NotificationDefaults Defaults { get; private set; }

        public Android.Net.Uri Sound { get; private set; }

        public bool AutoCancel { get; private set; }

        public PendingIntent ContentIntent { get; private set; }

        // The id it was posted with (NotificationManager.Notify).
        internal int Id { get; set; }

        public abstract class Style : Java.Lang.Object
        {
        }

        public class BigTextStyle : Style
        {
            public string SummaryText { get; private set; }

            public BigTextStyle SetSummaryText(string cs)
            {
                SummaryText = cs;
                return this;
            }
        }

        public class Builder : Java.Lang.Object
        {
            readonly Notification _notification = new Notification();

            public Builder(Context context)
            {
            }

            public Builder(Context context, string channelId)
            {
                _notification.ChannelId = channelId;
            }

            public Builder SetDefaults(NotificationDefaults defaults)
            {
                _notification.Defaults = defaults;
                return this;
            }

            public Builder SetContentTitle(string title)
            {
                _notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                _notification.Text = text;
                return this;
            }

            public Builder SetStyle(Style style)
            {
                _notification.NotificationStyle = style;
                return this;
            }

            public Builder SetSmallIcon(int icon)
            {
                _notification.SmallIcon = icon;
                return this;
            }

            public Builder SetLargeIcon(Bitmap icon)
            {
                _notification.LargeIcon = icon;
                return this;
            }

            public Builder SetAutoCancel(bool autoCancel)
            {
                _notification.AutoCancel = autoCancel;
                return this;
            }

            public Builder SetSound(Android.Net.Uri sound)
            {
                _notification.Sound = sound;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                _notification.ContentIntent = intent;
                return this;
            }

            public Notification Build()
            {
                return _notification;
            }
        }
    }
}
