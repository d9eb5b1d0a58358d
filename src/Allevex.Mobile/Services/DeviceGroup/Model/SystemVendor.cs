/*
 * Device platform. Android is 0, so it is the default value.
 */
namespace Allevex.Mobile.Services.DeviceGroup.Model
{
    public enum SystemVendor
    {
        Android,
        Ios
    }
}
