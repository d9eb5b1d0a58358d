/*
 * Wraps create, read, edit and delete calls for the devices in a group against a single Device
 * endpoint; the calls differ only in HTTP verb, query string and body. The base URL is read from
 * configuration on each access and the HTTP client is resolved on each call, so neither is cached
 * here.
 */
using System;
using System.Collections.Generic;
using Allevex.Mobile.Services.DeviceGroup.Model;
using Allevex.Mobile.Services.Http;
using Xamarin.Forms;
using System.Threading.Tasks;
using Allevex.Mobile.Config;

namespace Allevex.Mobile.Services.DeviceGroup
{
    public class DeviceService : IDeviceService
    {
        private IHttpService _http => DependencyService.Get<IHttpService>();
        string DeviceUrl => $"{ConfigContainer.Instance.DeviceUrl}Device";

        public async Task<ApiResponse<IEnumerable<DeviceModel>>> GetDevices(Guid groupId) {
            return await _http.GetJson<IEnumerable<DeviceModel>>($"{DeviceUrl}?fId={groupId}");
        }

        public async Task<ApiResponse<FamilyIdDeviceIdModel>> CreateDevice(CreateDeviceModel model) {
            return await _http.PostJson<FamilyIdDeviceIdModel>(DeviceUrl, model);
        }

        public async Task<ApiResponse> EditDevice(DeviceEditModel model) {
            return await _http.PatchJson<FamilyIdDeviceIdModel>(DeviceUrl, model);
        }

        /// <summary>
        /// Group and device ids go in the fId and dId query parameters, as in GetDevices.
        /// </summary>
        public async Task<ApiResponse> DeleteDevice(Guid groupId, Guid deviceId) {
            return await _http.Delete($"{DeviceUrl}?fId={groupId}&dId={deviceId}");
        }


    }

}
