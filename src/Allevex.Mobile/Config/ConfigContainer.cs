/*
 * Loads the app's settings from JSON once per process and gives every caller the same object
 * through Instance. Load prefers the file named by the environment variable and otherwise reads
 * the JSON compiled into the assembly. Newtonsoft fills the public setters by property name, with
 * AppCenterConfig as a nested object.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace Allevex.Mobile.Config
{
    /// <summary>
    /// App settings read once from the embedded config.json, or from the JSON file named by the
    /// environment variable ALLEVEX_CONFIG when it is set. Every URL ends in "/".
    /// </summary>
    public class ConfigContainer
    {
        /// <summary>
        /// Lazy's default thread-safe mode runs Load at most once, even when the first reads of
        /// Instance happen at the same time. If Load throws, every later read of Instance rethrows
        /// that same exception.
        /// </summary>
        private static readonly Lazy<ConfigContainer> _instance = new Lazy<ConfigContainer>(Load);

        public static ConfigContainer Instance => _instance.Value;

        public string Theme { get; set; }
        public string AppName { get; set; }
        public AppCenterConfig AppCenter { get; set; }
        public string DeviceUrl { get; set; }
        public string AuthUrl { get; set; }
        public string PaymentUrl { get; set; }
        public string WebUrl { get; set; }
        public string CdnUrl { get; set; }
        public string SupportEmail { get; set; }
        public string DynamicLinkUrl { get; set; }
        public string PackageName { get; set; }
        public string BundleId { get; set; }
        public string AppStoreId { get; set; }

        private static ConfigContainer Load()
        {
            var path = Environment.GetEnvironmentVariable("ALLEVEX_CONFIG");
            if (!string.IsNullOrEmpty(path))
            {
                return JsonConvert.DeserializeObject<ConfigContainer>(File.ReadAllText(path));
            }

            // The resource name must match the embedded file's manifest name exactly. If it does
            // not, the stream is null and the StreamReader constructor throws
            // ArgumentNullException.
            using (var stream = typeof(ConfigContainer).Assembly.GetManifestResourceStream("Allevex.Mobile.config.json"))
            using (var reader = new StreamReader(stream))
            {
                return JsonConvert.DeserializeObject<ConfigContainer>(reader.ReadToEnd());
            }
        }
    }

    public class AppCenterConfig
    {
        public string AndroidSecret { get; set; }
        public string IosSecret { get; set; }
    }
}
