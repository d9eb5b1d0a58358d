// Stands in for Xamarin.Essentials DeviceInfo, Connectivity, Battery and AppInfo on the phone.
namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        /// <summary>
        /// Always reports Android 11, whatever machine runs the code.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;

        public static System.Version Version => new System.Version(11, 0);

        public static string VersionString => "11";
    }

    public readonly struct DevicePlatform
    {
        readonly string name;

        DevicePlatform(string name) => this.name = name;

        public static DevicePlatform Android => new DevicePlatform("Android");

        public static DevicePlatform iOS => new DevicePlatform("iOS");

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.name == right.name;

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => left.name != right.name;

        public override bool Equals(object obj) => obj is DevicePlatform other && other == this;

        public override int GetHashCode() => name?.GetHashCode() ?? 0;
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => PhoneState.Online ? NetworkAccess.Internet : NetworkAccess.None;
    }

    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4
    }

    public static class Battery
    {
        public static double ChargeLevel => PhoneState.BatteryLevel;
    }

    public static class AppInfo
    {
        public static void ShowSettingsUI() => PhoneState.Ask("settings");
    }
}
