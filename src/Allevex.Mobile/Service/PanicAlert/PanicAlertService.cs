using Allevex.Mobile.Models;
using Allevex.Mobile.Service.Http;
using Allevex.Mobile.Service.Location.Model;
using Allevex.Mobile.Settings;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Allevex.Mobile.Service.PanicAlert
{
    public class PanicAlertService : IPanicAlertService
    {
        private readonly IHttpService _http;
        private readonly IAppSettings _settings;

        public PanicAlertService(IHttpService http, IAppSettings settings)
        {
            _http = http;
            _settings = settings;
        }

        /// <summary>
        /// UserId is concatenated into the query string without encoding, so it must contain only
        /// URL-safe characters.
        /// </summary>
        public async Task<string> GetAccountHolderEmailAddress()
        {
            return await _http.GetJson(
                _settings.AuthUrl + "account/email" +
                "?userId=" + _settings.UserId
            );
        }

        public async Task<string> CancelPanicAlert(string email)
        {
            return await _http.PostJson(
                _settings.DeviceApiUrl + "ShareLocation/panic/cancel",
                new[] { email }
            );
        }

        /// <summary>
        /// Sends a single location to a single recipient. Unlike the other posts, this one passes a
        /// third argument of null to PostJson.
        /// </summary>
        public async Task<string> SendPanicAlert(string email, LocationsLatLngModel location)
        {
            return await _http.PostJson(
                _settings.DeviceApiUrl + "ShareLocation/panic/send",
                new ShareLocationModel
                {
                    Recipients = new[] { email },
                    Locations = new List<LocationsLatLngModel> { location }
                },
                null
            );
        }


        /// <summary>
        /// Keyed on the ISO 3166 two-letter code, which is upper case in RegionInfo. A region not
        /// listed returns an empty string, so callers must check for empty before dialling.
        /// </summary>
        public string RegionToEmergencyContactNumber(RegionInfo region)
        {
            // https://en.wikipedia.org/wiki/List_of_emergency_telephone_numbers#America,_North
            switch (region.TwoLetterISORegionName)
            {
                case "US":
                    return "911";

                case "CA":
                    return "911";

                case "MX":
                    return "911";

                // https://en.wikipedia.org/wiki/European_emergency_number
                case "GB":
                    return "112";

                case "FR":
                    return "112";

                case "ES":
                    return "112";

                case "DE":
                    return "112";

                case "CH":
                    return "112";


                case "AU":
                    return "112";

                case "NZ":
                    return "112";

                case "ZA":
                    return "112";


                default:
                    return ""; //emergency number is unknown
            }
        }
    }
}
