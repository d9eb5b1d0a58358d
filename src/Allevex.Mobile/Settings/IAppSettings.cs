/*
 * Contract for app settings: service URLs, login and device identity, tracking flags, push
 * registration and the last stored location.
 */
namespace Allevex.Mobile.Settings
{
    public interface IAppSettings
    {
        string AuthUrl { get; set; }

        string DeviceApiUrl { get; set; }

        bool CanTrack { get; set; }

        string JwtToken { get; set; }

        string DeviceId { get; set; }

        string DeviceName { get; set; }

        bool FirstTimeUse { get; set; }

        string Username { get; set; }

        string Password { get; set; }

        string UserId { get; set; }

        string AppVersion { get; set; }

        bool CanDoLocationTracking { get; set; }

        string PushRegistrationId { get; set; }

        /// <summary>
        /// Getter only, like SystemVendor, so callers can read but not set these two.
        /// </summary>
        string SystemVersion { get; }

        int SystemVendor { get; }

        /// <summary>
        /// The last stored location is split into three values: an int timestamp plus separate
        /// latitude and longitude doubles.
        /// </summary>
        int LastStoredLocationTimestamp { get; set; }

        double LastStoredLocationLat { get; set; }

        double LastStoredLocationLng { get; set; }
    }
}
