/*
 * A notification as returned for a group. It mirrors the notify request fields without the target
 * and adds its creation time.
 */
using System;

namespace Allevex.Mobile.Services.DeviceGroup.Model
{
    public class NotificationModel
    {
        public string Body { get; set; }
        public string Title { get; set; }
        public bool Silent { get; set; }
        public string DynamicLink { get; set; }
        public string Action { get; set; }
        public string SourceDeviceId { get; set; }
        public DateTime CreatedOn { get; set; }
    }
}
