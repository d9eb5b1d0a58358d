// Stands in for Xamarin.Essentials Location, Geolocation and Geocoding on the phone: they answer from PhoneState.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            Timestamp = DateTimeOffset.UtcNow;
        }

        public DateTimeOffset Timestamp { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public static class Geolocation
    {
        // The current fix, as the package gives it: a PermissionException without location permission, null without a fix.
        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            var status = PhoneState.LocationPermission;
            if (status != PermissionStatus.Granted)
                return Task.FromException<Location>(new PermissionException($"{nameof(Permissions.LocationWhenInUse)} permission was not granted: {status}"));
            var fix = PhoneState.Fix;
            return Task.FromResult(fix == null ? null : new Location(fix.Latitude, fix.Longitude));
        }
    }

    // Location services switched off; the phone's never are, but callers catch it.
    public class FeatureNotEnabledException : InvalidOperationException
    {
    }

    public class GeolocationRequest
    {
        // The phone has one fix; accuracy and timeout change nothing.
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
        }
    }

    public enum GeolocationAccuracy
    {
        Default = 0,
        Lowest = 1,
        Low = 2,
        Medium = 3,
        High = 4,
        Best = 5
    }

    public static class Geocoding
    {
        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude)
        {
            var name = PhoneState.PlaceName;
            IEnumerable<Placemark> placemarks = name == null
                ? new Placemark[0]
                : new[] { new Placemark { FeatureName = name } };
            return Task.FromResult(placemarks);
        }
    }

    public class Placemark
    {
        public string FeatureName { get; set; }
    }
}
