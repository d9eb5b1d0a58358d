// Stands in for Microsoft.AppCenter, .Analytics and .Crashes: events and errors are written to standard error.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public class AppCenter
    {
        // Nothing to configure here: the services write to standard error.
        public static void Start(string appSecret, params Type[] services)
        {
        }

        internal static void Write(string text, IDictionary<string, string> properties)
        {
            if (properties != null)
            {
                text += " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}";
            }

            Console.Error.WriteLine("[AppCenter] " + text);
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            AppCenter.Write("event " + name, properties);
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            AppCenter.Write("error " + exception.GetType().Name + ": " + exception.Message, properties);
        }
    }
}
