/*
 * Notifies a group either from a device id with a NotificationAction or from a full
 * DeviceGroupNotificationModel. It also lists one device's notifications within a group, and every
 * call reports its outcome through ApiResponse.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Allevex.Mobile.Services.DeviceGroup.Model;
using Allevex.Mobile.Services.Http;
using Allevex.Mobile.Services.PushNotification;

namespace Allevex.Mobile.Services.DeviceGroup
{
    public interface IDeviceNotificationService
    {
        Task<ApiResponse> NotifyGroup(Guid deviceId, NotificationAction action);
        Task<ApiResponse> NotifyGroup(DeviceGroupNotificationModel model);
        Task<ApiResponse<IEnumerable<NotificationModel>>> GetNotifications(Guid groupId, Guid deviceId);
    }
}
