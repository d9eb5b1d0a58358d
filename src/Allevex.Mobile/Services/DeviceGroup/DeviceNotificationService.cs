/*
 * Sends and fetches group notifications through the device API using the HTTP client from the
 * dependency service. Each call resolves the client and base URL afresh and appends a relative
 * path directly to the base URL, so the base must supply any separator. The ApiResponse is
 * returned unchanged.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Allevex.Mobile.Config;
using Allevex.Mobile.Services.DeviceGroup.Model;
using Allevex.Mobile.Services.Http;
using Allevex.Mobile.Services.PushNotification;
using Xamarin.Forms;

namespace Allevex.Mobile.Services.DeviceGroup
{
    public class DeviceNotificationService : IDeviceNotificationService
    {
        private IHttpService _http => DependencyService.Get<IHttpService>();
        string DeviceApiUrl => ConfigContainer.Instance.DeviceUrl;

        /// <summary>
        /// Sends no body. The device id and the action travel in the query string, with the action
        /// written as its enum name by the interpolation.
        /// </summary>
        public async Task<ApiResponse> NotifyGroup(System.Guid deviceId, NotificationAction action) {
            return await _http.PostJson($"{DeviceApiUrl}DeviceNotification/notifygroup?deviceId={deviceId}&a={action}", null);
        }

        public async Task<ApiResponse> NotifyGroup(DeviceGroupNotificationModel model) {
            return await _http.PostJson($"{DeviceApiUrl}DeviceNotification/notify", model);
        }

        /// <summary>
        /// groupId goes in the fId parameter and deviceId in dId.
        /// </summary>
        public async Task<ApiResponse<IEnumerable<NotificationModel>>> GetNotifications(System.Guid groupId, System.Guid deviceId) {
            return await _http.GetJson<IEnumerable<NotificationModel>>($"{DeviceApiUrl}DeviceNotification/notifications?fId={groupId}&dId={deviceId}");
        }
    }
}
