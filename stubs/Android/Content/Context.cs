// Stands in for Android.Content.Context and ContextWrapper (system services and starting activities and services).
using Android.App;
using Android.Content.Res;
using Android.Views;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        public const string LayoutInflaterService = "layout_inflater";

        public Context ApplicationContext => Application.Context;

        public Resources Resources { get; } = new Resources();

        /// <summary>
        /// Only these two names give a service, a new one on each call; every other name gives
        /// null, where Android serves many more.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case NotificationService:
                    return new NotificationManager();
                case LayoutInflaterService:
                    return new LayoutInflater();
                default:
                    return null;
            }
        }

        public void StartActivity(Intent intent)
        {
            PhoneSystem.StartActivity(intent);
        }

        public void StartService(Intent service)
        {
            PhoneSystem.StartService(service);
        }

        public void StartForegroundService(Intent service)
        {
            PhoneSystem.StartService(service);
        }

        public bool StopService(Intent name)
        {
            return PhoneSystem.StopService(name);
        }
    }

    public class ContextWrapper : Context
    {
    }
}
