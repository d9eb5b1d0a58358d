/*
 * Holds a device group's identity, join code, invitation link, creation time and device limit.
 */
using System;

namespace Allevex.Mobile.Services.DeviceGroup.Model
{
    public class DeviceGroupModel
    {
        public Guid Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public int DeviceLimit { get; set; }
        public DateTime CreatedOn { get; set; }
        public string InvitationLink { get; set; }
    }
}
