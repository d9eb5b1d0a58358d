/*
 * Uploads the locations stored in the local database and marks them sent once the server accepts
 * them. Nothing is sent until the settings hold a device id. A static semaphore lets only one sync
 * run at a time across all instances.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Allevex.Mobile.Data;
using Allevex.Mobile.Services.DeviceGroup;
using Allevex.Mobile.Services.DeviceGroup.Model;
using Allevex.Mobile.Settings;
using Xamarin.Forms;

namespace Allevex.Mobile.Services.Locations
{
    public class LocationSyncService : ILocationSyncService
    {
        /// <summary>
        /// One sync at a time, so overlapping syncs do not send the same locations twice.
        /// </summary>
        private static readonly SemaphoreSlim SyncLock = new SemaphoreSlim(1, 1);

        private readonly Database _database = new Database();
        private readonly IAllevexSettings _settings;
        private readonly IDeviceLocationService _deviceLocation;

        public LocationSyncService()
        {
            _settings = DependencyService.Get<IAllevexSettings>();
            _deviceLocation = DependencyService.Get<IDeviceLocationService>();
        }

        public async Task SyncLocationsAsync()
        {
            // Locations are kept until the device has joined a family.
            if (!_settings.GetDeviceGuid(out Guid deviceId))
            {
                return;
            }

            await SyncLock.WaitAsync();
            try
            {
                var locations = await _database.GetUnsentLocationsAsync();
                if (!locations.Any())
                {
                    return;
                }

                // Every row is stamped with the current device id. For example, three unsent rows
                // and a 500 reply leave all three unsent, and the next sync sends them again with
                // any newer rows. Rows added while the upload runs are not in this list, so they
                // are not marked.
                var response = await _deviceLocation.SaveLocations(
                    locations.Select(l => new DeviceLocationModel(l) { DeviceId = deviceId }).ToList());
                if (response.IsSuccess)
                {
                    await _database.MarkSentAsync(locations);
                }
            }
            finally
            {
                // This runs after the early empty return and after exceptions too, so a failed
                // call never blocks later syncs.
                SyncLock.Release();
            }
        }
    }
}
