// Stands in for Plugin.DeviceInfo: CrossDeviceInfo.Current describes the phone (a Pixel on Android 11).
namespace Plugin.DeviceInfo.Abstractions
{
    public interface IDeviceInfo
    {
        string Model { get; }

        string Version { get; }
    }
}

namespace Plugin.DeviceInfo
{
    using Plugin.DeviceInfo.Abstractions;

    public static class CrossDeviceInfo
    {
        public static IDeviceInfo Current { get; } = new DeviceInfoImplementation();

        class DeviceInfoImplementation : IDeviceInfo
        {
            public string Model => "Pixel";

            public string Version => "11";
        }
    }
}
