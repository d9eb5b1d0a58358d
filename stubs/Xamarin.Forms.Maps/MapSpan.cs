// Stands in for Xamarin.Forms.Maps.MapSpan (a map region: centre and radius).
namespace Xamarin.Forms.Maps
{
    public sealed class MapSpan
    {
        MapSpan(Position center, Distance radius)
        {
            Center = center;
            Radius = radius;
        }

        public Position Center { get; }

        public Distance Radius { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan(center, radius);
    }
}
