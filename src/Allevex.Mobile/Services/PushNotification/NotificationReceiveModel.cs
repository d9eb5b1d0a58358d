/*
 * Holds the action and source device id of a received push notification, alongside constant
 * payload key strings that include a dynamic link key.
 */
using System;

namespace Allevex.Mobile.Services.PushNotification
{
    public class NotificationReceiveModel
    {
        public string Action { get; set; }
        public string SourceDeviceId { get; set; }
    }

    public class NotificationProperties
    {
        public const string Action = "action";
        public const string SourceDeviceId = "sourceDeviceId";
        public const string DynamicLink = "dynamicLink";
    }
}
