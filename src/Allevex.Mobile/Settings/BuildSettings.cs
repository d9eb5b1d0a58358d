using System;
namespace Allevex.Mobile.Settings
{
    /// <summary>
    /// Selects one of three value sets (Local, Debug, Release) for each URL and App Center key.
    /// ReleaseEnv is the switch: GetEnvItem returns Debug values for "debug", Release values for
    /// "release", and Local values for anything else.
    /// </summary>
    public class BuildSettings
    {
        const string ReleaseEnv = "release"; // debug/release, make release for distribution
        const string DebugEnv = "debug";     // debug/release, make release for distribution

        public static string DeviceApiUrl => GetEnvItem(DeviceApiUrlConfig);
        public static string AuthUrl => GetEnvItem(AuthUrlConfig);
        public static string WebsiteUrl => GetEnvItem(WebsiteUrlConfig);

        public static string AppCenterApiKeyAndroid => GetEnvItem(AppCenterApiKeyAndroidConfig);
        public static string AppCenterApiKeyIos => GetEnvItem(AppCenterApiKeyiOSConfig);

        /// <summary>
        /// True when ReleaseEnv is the debug setting, the same choice GetEnvItem makes.
        /// </summary>
        public static bool IsDebug => (ReleaseEnv.ToLower() == DebugEnv);

        /*
        * Values below
        * */

        private class ConfigItem
        {
            public string Local { get; set; }
            public string Debug { get; set; }
            public string Release { get; set; }
        }

        /// <summary>
        /// ReleaseEnv is lowercased before matching, so "Release" still picks the Release values.
        /// Any unmatched text, including an empty string, falls back to Local.
        /// </summary>
        private static string GetEnvItem(ConfigItem itm)
        {
            switch (ReleaseEnv.ToLower())
            {
                case DebugEnv: return itm.Debug;
                case ReleaseEnv: return itm.Release;
                default: return itm.Local;
            }
        }

        private static ConfigItem AppCenterApiKeyAndroidConfig = new ConfigItem
        {
            Local = "<app-center-android-key-dev>",
            Debug = "<app-center-android-key-dev>",
            Release = "<app-center-android-key-release>"
        };

        private static ConfigItem AppCenterApiKeyiOSConfig = new ConfigItem
        {
            Local = "<app-center-ios-key-dev>",
            Debug = "<app-center-ios-key-dev>",
            Release = "<app-center-ios-key-release>"
        };


        /// <summary>
        /// Each URL ends in "/" because callers append paths directly, as in DeviceApiUrl +
        /// "Location/store/many".
        /// </summary>
        private static ConfigItem DeviceApiUrlConfig = new ConfigItem
        {
            Local = "https://api-dev.example/",
            Debug = "https://api-dev.example/",
            Release = "https://api.example/"
        };

        private static ConfigItem AuthUrlConfig = new ConfigItem
        {
            Local = "https://auth-dev.example/",
            Debug = "https://auth-dev.example/",
            Release = "https://auth.example/"
        };

        private static ConfigItem WebsiteUrlConfig = new ConfigItem
        {
            Local = "https://web-dev.example/",
            Debug = "https://web-dev.example/",
            Release = "https://www.example/"
        };
    }
}
