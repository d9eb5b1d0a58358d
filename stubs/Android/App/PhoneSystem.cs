// Stands in for the Android system's side: launching activities, delivering intents, pushes and tokens, running services, the notification shade.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Firebase.Messaging;

namespace Android.App
{
    public static class PhoneSystem
    {
        static readonly List<Notification> _notifications = new List<Notification>();
        static readonly List<NotificationChannel> _channels = new List<NotificationChannel>();
        static readonly List<Service> _services = new List<Service>();
        static readonly List<Intent> _startedIntents = new List<Intent>();
        static int _startId;

        public static Activity CurrentActivity { get; private set; }

        // The app's assembly: the one of the launched activity.
        public static Assembly AppAssembly { get; private set; }

        // The notifications of services running in the foreground, shown while they run, then the posted ones.
        public static IReadOnlyList<Notification> Notifications =>
            _services.Select(s => s.ForegroundNotification).Where(n => n != null).Concat(_notifications).ToList();

        public static IReadOnlyList<NotificationChannel> Channels => _channels;

        public static IReadOnlyList<Service> Services => _services;

        public static IReadOnlyList<Intent> StartedIntents => _startedIntents;

        public static Activity Launch(Type activityType, Intent intent = null)
        {
            if (Application.Context == null)
            {
                Application.Context = new Application();
            }
            AppAssembly = activityType.Assembly;
            // Only Pause is called on the activity being replaced; on Android it would also get
            // onStop.
            CurrentActivity?.Pause();

            var activity = (Activity)Activator.CreateInstance(activityType);
            activity.Intent = intent ?? new Intent(Intent.ActionMain);
            CurrentActivity = activity;
            activity.Create(null);
            activity.Start();
            activity.Resume();
            return activity;
        }

        public static void SendIntent(Intent intent)
        {
            CurrentActivity.Pause();
            CurrentActivity.NewIntent(intent);
            CurrentActivity.Resume();
        }

        /// <summary>
        /// In this stub a return from the background is just Pause then Resume; on Android, onStop,
        /// onRestart and onStart would also run between them.
        /// </summary>
        public static void Resume()
        {
            CurrentActivity.Pause();
            CurrentActivity.Resume();
        }

        public static void Open(Notification notification)
        {
            if (notification.AutoCancel)
            {
                _notifications.Remove(notification);
            }
            notification.ContentIntent?.Send();
        }

        public static void DeliverPush(IDictionary<string, string> data, string title = null, string body = null)
        {
            var notification = title == null && body == null ? null : new RemoteMessage.Notification(title, body);
            // OnMessageReceived runs here even when a title or body is given; on Android, a
            // message with a notification payload that arrives while the app is in the background
            // is shown by the system instead.
            CreateMessagingService().OnMessageReceived(new RemoteMessage(data, notification));
        }

        public static void NewToken(string token)
        {
            CreateMessagingService().OnNewToken(token);
        }

        static FirebaseMessagingService CreateMessagingService()
        {
            var type = AppAssembly.GetTypes().First(t => typeof(FirebaseMessagingService).IsAssignableFrom(t) && !t.IsAbstract);
            var service = (FirebaseMessagingService)Activator.CreateInstance(type);
            service.OnCreate();
            return service;
        }

        // An intent for one of the app's activities goes to it (a singleTop activity on top gets it as a new intent);
        // any other intent is kept as started outside the app.
        internal static void StartActivity(Intent intent)
        {
            var type = intent.ComponentType;
            if (type == null)
            {
                _startedIntents.Add(intent);
                return;
            }
            var singleTop = intent.Flags.HasFlag(ActivityFlags.SingleTop)
                || type.GetCustomAttribute<ActivityAttribute>()?.LaunchMode == LaunchMode.SingleTop;
            if (singleTop && CurrentActivity?.GetType() == type)
            {
                SendIntent(intent);
            }
            else
            {
                Launch(type, intent);
            }
        }

        // A running service only gets another OnStartCommand.
        internal static void StartService(Intent intent)
        {
            var service = _services.FirstOrDefault(s => s.GetType() == intent.ComponentType);
            if (service == null)
            {
                service = (Service)Activator.CreateInstance(intent.ComponentType);
                _services.Add(service);
                service.OnCreate();
            }
            service.OnStartCommand(intent, 0, ++_startId);
        }

        internal static bool StopService(Intent intent)
        {
            var service = _services.FirstOrDefault(s => s.GetType() == intent.ComponentType);
            if (service == null)
            {
                return false;
            }
            _services.Remove(service);
            service.OnDestroy();
            return true;
        }

        /// <summary>
        /// Unlike this stub, Android updates the name and description when an existing channel is
        /// created again.
        /// </summary>
        internal static void AddChannel(NotificationChannel channel)
        {
            // Creating an existing channel changes nothing.
            if (!_channels.Any(c => c.Id == channel.Id))
            {
                _channels.Add(channel);
            }
        }

        // A notification with the id of a shown one replaces it. From Android 8 one on an unknown channel is not shown.
        internal static void Post(int id, Notification notification)
        {
            if ((int)Android.OS.Build.VERSION.SdkInt >= 26 && !_channels.Any(c => c.Id == notification.ChannelId))
            {
                Console.Error.WriteLine($"[Android] no channel \"{notification.ChannelId}\": notification \"{notification.Title}\" not posted");
                return;
            }
            _notifications.RemoveAll(n => n.Id == id);
            notification.Id = id;
            _notifications.Add(notification);
        }
    }
}
