/*
 * Holds the family and device id pair returned when a device is created, together with its
 * invitation link. It also holds the edit request, which carries new names for a device and its
 * family under both ids.
 */
using System;

namespace Allevex.Mobile.Services.DeviceGroup.Model
{
    public class FamilyIdDeviceIdModel
    {
        public FamilyIdDeviceIdModel()
        {
        }

        public FamilyIdDeviceIdModel(Guid familyId, Guid deviceId)
        {
            FamilyId = familyId;
            DeviceId = deviceId;
        }
        public Guid FamilyId { get; set; }
        public Guid DeviceId { get; set; }
        public string InvitationLink { get; set; }

    }


    public class DeviceEditModel
    {
        public Guid FamilyId { get; set; }
        public Guid DeviceId { get; set; }
        public string DeviceName { get; set; }
        public string FamilyName { get; set; }

    }
}
