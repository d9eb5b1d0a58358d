using System;
using System.Threading.Tasks;
using Allevex.Mobile.Services.Locations;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Allevex.Mobile.Services.PushNotification
{
    /// <summary>
    /// Carries out the action a push message asks for.
    /// </summary>
    public class NotificationReceiveService
    {
        private readonly ILocationTrackerService _locationTracker;
        private readonly ILocationSyncService _locationSync;

        public NotificationReceiveService()
        {
            _locationTracker = DependencyService.Get<ILocationTrackerService>();
            _locationSync = DependencyService.Get<ILocationSyncService>();
        }

        /// <summary>
        /// GetLocations (another member asks for fresh locations) takes a fix and syncs it; other
        /// actions need nothing here.
        /// </summary>
        public async Task ProcessNotification(NotificationReceiveModel model)
        {
            if (Enum.TryParse(model.Action, true, out NotificationAction action) &&
                action == NotificationAction.GetLocations)
            {
                var location = await _locationTracker.GetLocationAsync(GeolocationAccuracy.Best);
                if (location != null)
                {
                    await _locationSync.SyncLocationsAsync();
                }
            }
        }
    }
}
