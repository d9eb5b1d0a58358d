/*
 * Reads and saves a device's location history through the HTTP service resolved from the
 * DependencyService, against the "Device" path under the configured device base URL. The two reads
 * differ only in sub-path and result type, and both send the family and device ids as the fId and
 * dId query parameters. The save posts the whole collection as one JSON body.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Allevex.Mobile.Config;
using Allevex.Mobile.Services.DeviceGroup.Model;
using Allevex.Mobile.Services.Http;
using Xamarin.Forms;

namespace Allevex.Mobile.Services.DeviceGroup
{
    public class DeviceLocationService : IDeviceLocationService
    {
        private IHttpService _http => DependencyService.Get<IHttpService>();

        private string DeviceUrl => ConfigContainer.Instance.DeviceUrl + "Device";

        public async Task<ApiResponse<IEnumerable<DeviceLocationModel>>> GetLocationHistory(Guid familyId, Guid deviceId)
        {
            return await _http.GetJson<IEnumerable<DeviceLocationModel>>(DeviceUrl + $"/location?fId={familyId}&dId={deviceId}");
        }

        public async Task<ApiResponse<IEnumerable<LocationHistoryEntryModel>>> GetGroupedLocationHistory(Guid familyId, Guid deviceId)
        {
            return await _http.GetJson<IEnumerable<LocationHistoryEntryModel>>(DeviceUrl + $"/location/grouped?fId={familyId}&dId={deviceId}");
        }

        public async Task<ApiResponse> SaveLocations(IEnumerable<DeviceLocationModel> model)
        {
            return await _http.PostJson(DeviceUrl + "/location", model);
        }
    }
}
