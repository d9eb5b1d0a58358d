/*
 * Lists, creates, edits and deletes a group's devices. CreateDevice answers with the new family
 * and device ids. DeleteDevice takes the group id first, and LocationHistoryViewModel passes the
 * family id there.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Allevex.Mobile.Services.DeviceGroup.Model;
using Allevex.Mobile.Services.Http;

namespace Allevex.Mobile.Services.DeviceGroup
{
    public interface IDeviceService
    {
        Task<ApiResponse<IEnumerable<DeviceModel>>> GetDevices(Guid groupId);
        Task<ApiResponse<FamilyIdDeviceIdModel>> CreateDevice(CreateDeviceModel model);
        Task<ApiResponse> EditDevice(DeviceEditModel model);
        Task<ApiResponse> DeleteDevice(Guid groupId, Guid deviceId);
    }
}
