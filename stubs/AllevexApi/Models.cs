// Stand-in for the Allevex server: the JSON bodies it reads and writes, named as the app's models.
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace AllevexApi
{
    public enum SystemVendor
    {
        Android,
        Ios
    }

    public class DeviceGroupModel
    {
        public Guid Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public int DeviceLimit { get; set; }
        public DateTime CreatedOn { get; set; }
        public string InvitationLink { get; set; }
    }

    public class CreateDeviceModel
    {
        public string FamilyCode { get; set; }
        public string Name { get; set; }
        public string PushRegistrationId { get; set; }
        public string SystemVersion { get; set; }
        public string LastestAppVersion { get; set; }
        public SystemVendor SystemVendor { get; set; }
    }

    public class DeviceModel : CreateDeviceModel
    {
        public Guid Id { get; set; }
        public Guid FamilyId { get; set; }
        public int? BatteryLevel { get; set; }
        public string Place { get; set; }
        public decimal? Lat { get; set; }
        public decimal? Lng { get; set; }
        public DateTime? LocationReadTime { get; set; }
        public DateTime LastUpdate { get; set; }
    }

    public class FamilyIdDeviceIdModel
    {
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

    public class DeviceLocationModel
    {
        public Guid DeviceId { get; set; }
        public decimal Lat { get; set; }
        public decimal Lng { get; set; }
        public DateTime Timestamp { get; set; }
        public DateTime ReadTime { get; set; }
        public int BatteryLevel { get; set; }
        public string Place { get; set; }
        public string AppVersion { get; set; }
    }

    public class LocationHistoryEntryModel
    {
        public Guid DeviceId { get; set; }
        public decimal Lat { get; set; }
        public decimal Lng { get; set; }
        public DateTime? FromTime { get; set; }
        public DateTime? ToTime { get; set; }
        public int BatteryLevel { get; set; }
        public string Place { get; set; }
        public bool IsLatest { get; set; }
    }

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

    public class PlaceModel
    {
        public Guid Id { get; set; }
        public Guid CreatedBy { get; set; }
        public string Name { get; set; }
        public Guid FamilyId { get; set; }
        public decimal Lat { get; set; }
        public decimal Lng { get; set; }
        public decimal Radius { get; set; }
    }

    public class PictureModel
    {
        public Guid FamilyId { get; set; }
        public Guid DeviceId { get; set; }
        public string Picture { get; set; }
    }

    public class AccountModel
    {
        public string Email { get; set; }
        public string Password { get; set; }
    }

    public class ReceiptModel
    {
        public string ReceiptData { get; set; }
        public string ProductId { get; set; }
        public string ReferenceId { get; set; }
    }

    public class ReceiptResponseModel
    {
        public bool IsValid { get; set; }
        public int StatusCode { get; set; }
        public DeviceGroupModel DeviceGroup { get; set; }
    }

    /// <summary>
    /// A family as stored; ReferenceId is the paying account's, when it was bought.
    /// </summary>
    public class Family
    {
        public Guid Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public int DeviceLimit { get; set; } = 6;
        public DateTime CreatedOn { get; set; } = DateTime.UtcNow;
        public string ReferenceId { get; set; }
        [JsonIgnore] public List<Device> Devices { get; } = new List<Device>();
        [JsonIgnore] public List<PlaceModel> Places { get; } = new List<PlaceModel>();
    }

    public class Device
    {
        public Guid Id { get; set; }
        public Guid FamilyId { get; set; }
        public string Name { get; set; }
        public string PushRegistrationId { get; set; }
        public string SystemVersion { get; set; }
        public string LastestAppVersion { get; set; }
        public SystemVendor SystemVendor { get; set; }
        [JsonIgnore] public List<DeviceLocationModel> Fixes { get; } = new List<DeviceLocationModel>();
        [JsonIgnore] public List<NotificationModel> Notifications { get; } = new List<NotificationModel>();
        [JsonIgnore] public byte[] Picture { get; set; }
    }

    /// <summary>
    /// The optional start file: families, their devices (by FamilyId) and fixes (by DeviceId).
    /// </summary>
    public class Seed
    {
        public List<Family> Families { get; set; } = new List<Family>();
        public List<Device> Devices { get; set; } = new List<Device>();
        public List<DeviceLocationModel> Locations { get; set; } = new List<DeviceLocationModel>();
    }
}
