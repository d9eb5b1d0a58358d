using Allevex.Mobile.Service.Http;
using Allevex.Mobile.Settings;
using System;
using System.Threading.Tasks;
using Allevex.Mobile.Service.Location.Model;
using Allevex.Mobile.Models;
using System.Collections.Generic;

namespace Allevex.Mobile.Service.ShareLocation
{
    public class ShareLocationService : IShareLocationService
    {
        private readonly IHttpService _http;
        private readonly IAppSettings _settings;

        public ShareLocationService(IHttpService http, IAppSettings settings)
        {
            _http = http;
            _settings = settings;
        }

        /// <summary>
        /// Sends to a single recipient, wrapped in a one-element array. Returns the raw response
        /// string from PostJson without parsing it.
        /// </summary>
        public async Task<string> ShareLocations(string email, ICollection<LocationsLatLngModel> locations)
        {
            return await _http.PostJson(
                _settings.DeviceApiUrl + "ShareLocation/share",
                new ShareLocationModel { Recipients = new[] { email }, Locations = locations }
            );
        }
    }
}
