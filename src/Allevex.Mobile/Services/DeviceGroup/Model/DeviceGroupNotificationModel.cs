/*
 * Request body posted to the notify endpoint to send a titled message, optionally silent, to a
 * family's devices.
 */
namespace Allevex.Mobile.Services.DeviceGroup.Model
{
    public class DeviceGroupNotificationModel
    {
        public string TargetFamilyId { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public string DynamicLink { get; set; }
        public bool Silent { get; set; }
        public string Action { get; set; }
        public string SourceDeviceId { get; set; }
    }
}
