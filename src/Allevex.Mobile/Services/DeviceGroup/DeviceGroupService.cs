/*
 * Builds request URLs for the device-group endpoints under the configured device base URL and
 * passes each to the HTTP service resolved from the DependencyService, returning its ApiResponse
 * unchanged. The lookup adds only the filters the query model actually carries, while the name and
 * validation calls put a single value into the query or the path.
 */
using Allevex.Mobile.Config;
using Allevex.Mobile.Services.DeviceGroup.Model;
using Allevex.Mobile.Services.Http;
using System;
using System.Collections.Specialized;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Forms;

namespace Allevex.Mobile.Services.DeviceGroup
{
    public class DeviceGroupService : IDeviceGroupService
    {
        private IHttpService _http => DependencyService.Get<IHttpService>();
        private string Controller => ConfigContainer.Instance.DeviceUrl + "DeviceGroup";
        
        public async Task<ApiResponse<DeviceGroupModel>> GetDeviceGroupAsync(DeviceGroupQueryModel model)
        {
            // ParseQueryString on an empty string gives a collection whose ToString writes
            // URL-encoded pairs joined by '&'; with no filter set it writes nothing and the URL
            // ends in a bare '?'.
            NameValueCollection queryParams = HttpUtility.ParseQueryString(string.Empty);
            if (model.Id.HasValue) queryParams.Add("id", model.Id.Value.ToString());
            if (!string.IsNullOrEmpty(model.GroupCode)) queryParams.Add("groupCode", model.GroupCode);
            if (!string.IsNullOrEmpty(model.ReferenceId)) queryParams.Add("referenceId", model.ReferenceId);

            string url = string.Format("{0}?{1}", Controller, queryParams);
            return await _http.GetJson<DeviceGroupModel>(url);
        }

        public async Task<ApiResponse<string>> GetGroupNameAsync(Guid groupId)
        {
            var url = $"{Controller}/Name?groupId={groupId}";
            return await _http.GetJson<string>(url);
        }
        
        public async Task<ApiResponse<bool>> ValidateGroupCodeExistsAsync(string groupCode)
        {
            // The code is escaped, so characters such as "/" or "?" stay part of it.
            string url = Controller + "/validate/" + Uri.EscapeDataString(groupCode ?? "");
            return await _http.GetJson<bool>(url);
        }        
    }
}
