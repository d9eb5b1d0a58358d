/*
 * Unit for distance results. Miles is 0, so it is the default value.
 */
namespace Allevex.Mobile.Helpers
{
    public enum GeoCodeCalcMeasurement
    {
        Miles,
        Kilometers
    }
}
