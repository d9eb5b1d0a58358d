/*
 * Wraps IHttpService for the Place endpoint: each method builds a URL, sends the model or the
 * query, and returns the ApiResponse unchanged. Both the HTTP service and the base URL are looked
 * up again on every call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Allevex.Mobile.Config;
using Allevex.Mobile.Services.Http;
using Allevex.Mobile.Services.Place.Model;
using Xamarin.Forms;

namespace Allevex.Mobile.Services.Place
{
    public class PlacesService : IPlacesService
    {
        private IHttpService _http => DependencyService.Get<IHttpService>();
        /// <summary>
        /// DeviceUrl is joined to "Place" with no separator, so DeviceUrl must end in a slash.
        /// </summary>
        private string PlaceUrl => ConfigContainer.Instance.DeviceUrl + "Place";

        public async Task<ApiResponse> Create(PlaceModel model)
        {
            return await _http.PostJson(PlaceUrl, model);
        }

        public async Task<ApiResponse> Delete(Guid placeId, Guid familyId, Guid deviceId)
        {
            // Each Guid is interpolated in the default hyphenated "D" form.
            return await _http.Delete($"{PlaceUrl}?pId={placeId}&fId={familyId}&dId={deviceId}");
        }

        public async Task<ApiResponse<IEnumerable<PlaceModel>>> List(Guid familyId)
        {
            return await _http.GetJson<IEnumerable<PlaceModel>>($"{PlaceUrl}?fId={familyId}");
        }

        public async Task<ApiResponse<PlaceModel>> Get(Guid placeId, Guid familyId)
        {
            return await _http.GetJson<PlaceModel>($"{PlaceUrl}/{placeId}?fId={familyId}");
        }

        public async Task<ApiResponse> Update(PlaceModel model)
        {
            // Update puts to the bare Place URL, so the place id travels only in the body.
            return await _http.PutJson(PlaceUrl, model);
        }
    }
}
