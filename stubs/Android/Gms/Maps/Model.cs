// Stands in for Android.Gms.Maps.Model: LatLng, MarkerOptions, Marker, BitmapDescriptor and BitmapDescriptorFactory.
using Android.Graphics;

namespace Android.Gms.Maps.Model
{
    public sealed class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    // A marker icon; Description says which: "hue <degrees>" or "picture".
    public sealed class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor(string description, Bitmap bitmap)
        {
            Description = description;
            Bitmap = bitmap;
        }

        public string Description { get; }

        public Bitmap Bitmap { get; }

        public override string ToString() => Description;
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor DefaultMarker(float hue)
        {
            return new BitmapDescriptor("hue " + hue, null);
        }

        public static BitmapDescriptor FromBitmap(Bitmap image)
        {
            return new BitmapDescriptor("picture", image);
        }
    }

    public sealed class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }

        public string Title { get; private set; }

        public string Snippet { get; private set; }

        public BitmapDescriptor Icon { get; private set; }

        public MarkerOptions SetPosition(LatLng position)
        {
            Position = position;
            return this;
        }

        public MarkerOptions SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public MarkerOptions SetSnippet(string snippet)
        {
            Snippet = snippet;
            return this;
        }

        public MarkerOptions SetIcon(BitmapDescriptor icon)
        {
            Icon = icon;
            return this;
        }
    }

    public sealed class Marker : Java.Lang.Object
    {
        internal Marker(MarkerOptions options)
        {
            Position = options.Position;
            Title = options.Title;
            Snippet = options.Snippet;
            Icon = options.Icon;
        }

        public LatLng Position { get; set; }

        public string Title { get; set; }

        public string Snippet { get; set; }

        /// <summary>
        /// Here the icon is fixed when the marker is created. The real Marker can change it later
        /// with SetIcon.
        /// </summary>
        public BitmapDescriptor Icon { get; }
    }
}
