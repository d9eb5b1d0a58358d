// Stands in for Firebase.Messaging: FirebaseMessagingService and RemoteMessage (an FCM message with its data and notification part).
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Android.App.Service
    {
        public override IBinder OnBind(Intent intent)
        {
            // Null here, unlike the Firebase service, whose OnBind gives its own binder for the
            // incoming messaging intents.
            return null;
        }

        public virtual void OnNewToken(string token)
        {
        }

        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }
    }

    public class RemoteMessage : Java.Lang.Object
    {
        readonly Notification _notification;

        public RemoteMessage(IDictionary<string, string> data, Notification notification)
        {
            Data = data;
            _notification = notification;
        }

        public IDictionary<string, string> Data { get; }

        // Null when the message has no notification part.
        public Notification GetNotification()
        {
            return _notification;
        }

        public class Notification : Java.Lang.Object
        {
            public Notification(string title, string body)
            {
                Title = title;
                Body = body;
            }

            public string Title { get; }

            public string Body { get; }
        }
    }
}
