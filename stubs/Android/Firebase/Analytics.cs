// Stands in for Firebase.Analytics.FirebaseAnalytics (keeps each logged event with its parameters and prints it to standard error).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Firebase.Analytics
{
    public sealed class FirebaseAnalytics : Java.Lang.Object
    {
        static readonly FirebaseAnalytics _instance = new FirebaseAnalytics();

        // Every logged event in order: its name and parameters (empty when logged without a bundle).
        public static List<(string Name, IDictionary<string, string> Parameters)> Logged { get; } =
            new List<(string Name, IDictionary<string, string> Parameters)>();

        public static string UserId { get; private set; }

        public static Dictionary<string, string> UserProperties { get; } = new Dictionary<string, string>();

        public static FirebaseAnalytics GetInstance(Context context)
        {
            return _instance;
        }

        public void LogEvent(string name, Bundle parameters)
        {
            var values = new Dictionary<string, string>();
            foreach (var key in parameters?.KeySet() ?? new string[0])
            {
                values[key] = parameters.GetString(key);
            }
            Logged.Add((name, values));
            Console.Error.WriteLine($"[Firebase] {name} {{{string.Join(", ", values.Select(v => $"{v.Key}={v.Value}"))}}}");
        }

        public void SetUserId(string id)
        {
            UserId = id;
        }

        public void SetUserProperty(string name, string value)
        {
            // A null value is stored here as null, unlike Firebase, where setting a null value
            // removes the user property.
            UserProperties[name] = value;
        }

        public static class Event
        {
            public const string ScreenView = "screen_view";
        }

        public static class Param
        {
            public const string ScreenName = "screen_name";
            public const string ScreenClass = "screen_class";
        }
    }
}
