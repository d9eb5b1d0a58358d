/*
 * Gives location history either as raw fixes or as grouped entries, both keyed by family and then
 * device. SaveLocations sends a batch and reports only its status, which LocationSyncService uses
 * to mark rows as sent.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Allevex.Mobile.Services.DeviceGroup.Model;
using Allevex.Mobile.Services.Http;

namespace Allevex.Mobile.Services.DeviceGroup
{
    public interface IDeviceLocationService
    {
        Task<ApiResponse<IEnumerable<DeviceLocationModel>>> GetLocationHistory(Guid familyId, Guid deviceId);
        Task<ApiResponse<IEnumerable<LocationHistoryEntryModel>>> GetGroupedLocationHistory(Guid familyId, Guid deviceId);
        Task<ApiResponse> SaveLocations(IEnumerable<DeviceLocationModel> model);
    }
}
