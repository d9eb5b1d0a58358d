using Allevex.Mobile.Service.Http;
using Allevex.Mobile.Settings;
using Allevex.Mobile.Service.Location.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using System.Linq;
using Microsoft.AppCenter.Analytics;

namespace Allevex.Mobile.Service.Location
{
    public class LocationSendService : ILocationSendService
    {
        private const int MaxLocationsToSend = 100;

        private readonly IHttpService _http;
        private readonly ILocationStorageService _storage;
        private readonly IAppSettings _settings;

        public LocationSendService(IHttpService http, ILocationStorageService storage, IAppSettings settings)
        {
            _http = http;
            _storage = storage;
            _settings = settings;
        }

        /// <summary>
        /// Uploads at most MaxLocationsToSend unsent points per call. Returns false if there is no
        /// DeviceId, nothing to send, or the post fails. Only on success are points marked sent and
        /// old rows pruned.
        /// </summary>
        public async Task<bool> SendStoredLocationsAsync() {
            if (string.IsNullOrWhiteSpace(_settings.DeviceId))
                return false;

            // if you adjust maxLocationsToSend, be sure to keep API maximum in sync [Location/store/many]
            var locationEntities = (await _storage.GetNotSentEntitiesAsync()).ToList();

            // Models are built from the entities in the same order. This lets Take trim both lists
            // to the same first 100 items, so exactly the uploaded entities are marked sent.
            var locations = locationEntities.Select(LocationStorageService.EntityToModel).ToList();
            var locationCount = locations.Count();

            if (locationCount == 0) return false;

            // With 250 unsent points, this call sends 100. The remaining 150 wait for later calls.
            if (locationCount > MaxLocationsToSend) {
                locations = locations.Take(MaxLocationsToSend).ToList();
                locationEntities = locationEntities.Take(MaxLocationsToSend).ToList();
            }

            Analytics.TrackEvent($"LocationSend: trying to sent {locations.Count()}");

            if (await SendManyAsync(locations)) {
                await _storage.MarkSentAsync(locationEntities);

                // Clean up database
                await _storage.DeleteOlderThenAsync(DateTime.Now.AddHours(-36)); // keep adding 12h because site count goes negative when Pacific is due East ( 12 hours from UTC )

                return true;
            }

            return false;


        }

        private async Task<bool> SendManyAsync(ICollection<LocationsLatLngModel> locations)
        {
            // TimeZone is the local UTC offset cast to whole hours. The cast truncates, so +5:30
            // becomes 5 and −3:30 becomes −3.
            var now = DateTime.Now;
            var span = TimeZoneInfo.Local.GetUtcOffset(now);
            var locs = new LocationsModel {
                DeviceId = _settings.DeviceId,
                UserId = _settings.UserId,
                TimeZone = (int)span.TotalHours,
                Locations = locations
            };
            // Any exception is reported to App Center Crashes and turned into false. The caller
            // then leaves the points unsent, and they are retried on the next call.
            try {
                await _http.PostJson(
                    _settings.DeviceApiUrl + "Location/store/many",
                    locs
                );

                Analytics.TrackEvent($"LocationSend: Sent {locations.Count()}");

                return true;
            } catch( Exception ex) {
                Crashes.TrackError(ex, new Dictionary<string, string> {
                    { "Where", "SendMany" }
                });

                return false;
            }
        }
    }
}
