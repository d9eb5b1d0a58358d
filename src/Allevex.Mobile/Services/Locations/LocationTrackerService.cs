/*
 * Takes GPS fixes and saves each one to the local database with the battery level and a place
 * name, then uploads after every timed fix. GetLocationAsync gives a single fix on demand.
 * StartTracking and StopTracking create and dispose one static Timer shared by all instances. Each
 * tick runs TrackAsync, which takes a high-accuracy fix and then calls ILocationSyncService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Allevex.Mobile.Data;
using Allevex.Mobile.Services.DeviceGroup.Model;
using Allevex.Mobile.Settings;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;
using Location = Allevex.Mobile.Data.Location;

namespace Allevex.Mobile.Services.Locations
{
    public class LocationTrackerService : ILocationTrackerService
    {
        private static readonly TimeSpan FixTimeout = TimeSpan.FromSeconds(30);

        /// <summary>
        /// One timer for the app, however many trackers are created.
        /// </summary>
        private static readonly object TimerLock = new object();
        private static Timer _timer;

        private readonly Database _database = new Database();
        private readonly IAllevexSettings _settings;
        private readonly ILocationSyncService _locationSync;

        public LocationTrackerService()
        {
            _settings = DependencyService.Get<IAllevexSettings>();
            _locationSync = DependencyService.Get<ILocationSyncService>();
        }

        public async Task<DeviceLocationModel> GetLocationAsync(GeolocationAccuracy accuracy)
        {
            Xamarin.Essentials.Location fix;
            // A missing permission or a disabled location service gives null instead of an
            // exception. Any other exception from Geolocation reaches the caller.
            try
            {
                fix = await Geolocation.GetLocationAsync(new GeolocationRequest(accuracy, FixTimeout));
            }
            catch (PermissionException)
            {
                return null;
            }
            catch (FeatureNotEnabledException)
            {
                return null;
            }
            if (fix == null)
            {
                return null;
            }

            // ChargeLevel is a fraction, so 0.87 is stored as 87.
            var location = new Location
            {
                Latitude = fix.Latitude,
                Longitude = fix.Longitude,
                Timestamp = fix.Timestamp.UtcDateTime,
                BatteryLevel = (int)Math.Round(Battery.ChargeLevel * 100)
            };
            try
            {
                var placemarks = await Geocoding.GetPlacemarksAsync(fix.Latitude, fix.Longitude);
                // Only the first placemark's FeatureName is used. If there are no placemarks,
                // Place stays null.
                location.Place = placemarks?.FirstOrDefault()?.FeatureName;
            }
            catch (Exception)
            {
                // Geocoding needs the network; the fix is kept without a place name.
            }
            // The fix is saved locally before any upload, so it survives a failed sync.
            await _database.InsertLocationAsync(location);

            _settings.GetDeviceGuid(out Guid deviceId);
            return new DeviceLocationModel(location) { DeviceId = deviceId };
        }

        /// <summary>
        /// Takes a fix now and every LocationSettings.IntervalSeconds, each synced. Returns at
        /// once: the fixes are taken on the timer's thread.
        /// </summary>
        public Task StartTracking()
        {
            lock (TimerLock)
            {
                if (_timer == null)
                {
                    var interval = TimeSpan.FromSeconds(LocationSettings.IntervalSeconds);
                    // The first tick runs at once, then one per interval. The interval is read
                    // only here, so a new IntervalSeconds applies only after StopTracking and then
                    // StartTracking. A repeat StartTracking keeps the running timer.
                    _timer = new Timer(async _ => await TrackAsync(), null, TimeSpan.Zero, interval);
                }
            }
            return Task.CompletedTask;
        }

        public Task StopTracking()
        {
            lock (TimerLock)
            {
                // Dispose does not wait for a callback that is already running, so one TrackAsync
                // may still finish after this.
                _timer?.Dispose();
                _timer = null;
            }
            return Task.CompletedTask;
        }

        private async Task TrackAsync()
        {
            // Ticks can overlap when a fix takes longer than the interval, and SyncLocationsAsync
            // runs the uploads one at a time. Every exception is caught because the timer callback
            // is async void, where an escaping exception ends the process.
            try
            {
                await GetLocationAsync(GeolocationAccuracy.High);
                // Also sends what an earlier sync could not.
                await _locationSync.SyncLocationsAsync();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    { "Where", "LocationTrackerService.TrackAsync" }
                });
            }
        }
    }
}
