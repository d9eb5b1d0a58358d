// Stands in for Android.App.Service, StartCommandResult and StartCommandFlags (a background component with its lifecycle).
using System;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public enum StartCommandResult
    {
        Sticky = 1,
        NotSticky = 2,
        RedeliverIntent = 3
    }

    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2
    }

    public abstract class Service : ContextWrapper
    {
        // The notification given to StartForeground; null while the service is in the background.
        public Notification ForegroundNotification { get; private set; }

        public abstract IBinder OnBind(Intent intent);

        public virtual void OnCreate()
        {
        }

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            return StartCommandResult.Sticky;
        }

        public virtual void OnDestroy()
        {
        }

        public void StartForeground(int id, Notification notification)
        {
            ForegroundNotification = notification;
        }
    }
}
