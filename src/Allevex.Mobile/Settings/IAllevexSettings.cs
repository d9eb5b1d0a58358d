/*
 * Declares the app's settings: device and family identity, group, push registration id, last
 * purchase, last sent location and invitation link. DeviceImage is read-only here, and Clear is
 * the one bulk operation.
 */
using System;
using Allevex.Mobile.Services.DeviceGroup.Model;

namespace Allevex.Mobile.Settings
{
    public interface IAllevexSettings
    {
        string ReferenceId { get; set; }

        string FamilyId { get; set; }

        string FamilyCode { get; set; }

        string GroupName { get; set; }

        string DeviceId { get; set; }

        string DeviceName { get; set; }

        string DeviceImage { get; }

        DeviceGroupModel DeviceGroup { get; set; }

        string PushNotificationId { get; set; }

        bool JoinedFamily { get; set; }

        string LastPurchase { get; set; }

        DateTime LastLocationSent { get; set; }

        double LastLocationLat { get; set; }

        double LastLocationLng { get; set; }

        string InvitationLink { get; set; }

        void Clear();

        /// <summary>
        /// DeviceId is kept as a string, so this returns a success flag with the value as a Guid;
        /// GetFamilyGuid does the same for FamilyId.
        /// </summary>
        bool GetDeviceGuid(out Guid deviceId);

        bool GetFamilyGuid(out Guid familyId);
    }
}
