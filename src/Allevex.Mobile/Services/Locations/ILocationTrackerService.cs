using System.Threading.Tasks;
using Allevex.Mobile.Services.DeviceGroup.Model;
using Xamarin.Essentials;

namespace Allevex.Mobile.Services.Locations
{
    public interface ILocationTrackerService
    {
        /// <summary>
        /// This device's current location, kept for the next sync; null without permission or a
        /// fix.
        /// </summary>
        Task<DeviceLocationModel> GetLocationAsync(GeolocationAccuracy accuracy);
        Task StartTracking();
        Task StopTracking();
    }
}
