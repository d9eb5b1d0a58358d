/*
 * Runs location tracking inside an Android foreground service that is typed for location.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Allevex.Mobile.Services.Locations;

namespace Allevex.Mobile.Droid.Services.Location {
    [Service(ForegroundServiceType = Android.Content.PM.ForegroundService.TypeLocation)]
    public class AndroidLocationService : Android.App.Service {
        private static LocationTrackerService _trackingService;

        public override IBinder OnBind(Intent intent) {
            return null;
        }

        /// <summary>
        /// The service goes to the foreground with the helper's notification before tracking
        /// starts, and it blocks until StartTracking finishes. Sticky asks the system to restart
        /// the service if it is killed, and each start command replaces the static tracker.
        /// </summary>
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) {

            var notification = new NotificationHelper().ReturnNotif();

            StartForeground(64, notification);
            _trackingService = new LocationTrackerService();
            _trackingService.StartTracking().Wait();
            
            return StartCommandResult.Sticky;
        }

        public override void OnDestroy() {
            _trackingService.StopTracking().Wait();
            
            base.OnDestroy();
        }
    }
}
