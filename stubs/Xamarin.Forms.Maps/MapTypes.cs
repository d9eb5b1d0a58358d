// Stands in for the Xamarin.Forms.Maps enums MapType and PinType.
namespace Xamarin.Forms.Maps
{
    public enum MapType
    {
        Street,
        Satellite,
        Hybrid
    }

    public enum PinType
    {
        Generic,
        Place
    }
}
