/*
 * Reads a device group by query, a group's name by id, or whether a code exists. Results come
 * inside ApiResponse, so check IsSuccess before using Data.
 */
using System;
using System.Threading.Tasks;
using Allevex.Mobile.Services.DeviceGroup.Model;
using Allevex.Mobile.Services.Http;

namespace Allevex.Mobile.Services.DeviceGroup
{
    public interface IDeviceGroupService
    {
        Task<ApiResponse<DeviceGroupModel>> GetDeviceGroupAsync(DeviceGroupQueryModel model);
        Task<ApiResponse<string>> GetGroupNameAsync(Guid groupId);
        Task<ApiResponse<bool>> ValidateGroupCodeExistsAsync(string groupCode);
    }
}
