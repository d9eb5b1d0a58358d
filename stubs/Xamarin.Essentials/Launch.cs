// Stands in for Xamarin.Essentials Launcher, Share and Map on the phone: each records what the app asked.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task OpenAsync(Uri uri)
        {
            PhoneState.Ask("open " + uri);
            return Task.CompletedTask;
        }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            // Only Title and Text are recorded; the request's Subject is left out.
            PhoneState.Ask("share " + request.Title + " | " + request.Text);
            return Task.CompletedTask;
        }
    }

    public abstract class ShareRequestBase
    {
        public string Title { get; set; }
    }

    public class ShareTextRequest : ShareRequestBase
    {
        public string Subject { get; set; }

        public string Text { get; set; }
    }

    public static class Map
    {
        public static Task OpenAsync(Location location, MapLaunchOptions options)
        {
            PhoneState.Ask(FormattableString.Invariant($"map {location.Latitude},{location.Longitude} {options.NavigationMode}"));
            return Task.CompletedTask;
        }
    }

    public class MapLaunchOptions
    {
        public NavigationMode NavigationMode { get; set; }
    }

    public enum NavigationMode
    {
        None = 0,
        Default = 1,
        Bicycling = 2,
        Driving = 3,
        Transit = 4,
        Walking = 5
    }
}
