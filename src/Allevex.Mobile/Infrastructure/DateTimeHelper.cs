/*
 * Converts between DateTime values and whole seconds counted from the Unix epoch.
 */
using System;

namespace Allevex.Mobile.Infrastructure
{
    public class DateTimeHelper
    {
        public static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1);

        public static int ToUnixTimestamp(DateTime time)
        {
            // The int cast drops fractional seconds, so 1.9 seconds after the epoch gives 1.
            return (int)time.Subtract(UnixEpoch).TotalSeconds;
        }

        public static DateTime FromUnixTimestamp(int unixTimestamp)
        {
            return UnixEpoch.AddSeconds(unixTimestamp);
        }
    }
}
