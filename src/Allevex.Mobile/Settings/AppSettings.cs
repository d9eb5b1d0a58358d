/*
 * Persists app configuration and device state behind IAppSettings, one property per value. Each
 * stored property reads and writes a key named after the property, and the getter returns a
 * fallback default until a value has been set. Username and Password go through Xamarin.Essentials
 * secure storage. SystemVendor and SystemVersion are computed from the running platform on each
 * read and never stored.
 */
using Plugin.DeviceInfo;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace Allevex.Mobile.Settings {
	public class AppSettings : IAppSettings {
		/// <summary>
		/// Expression-bodied, so CrossSettings.Current is fetched on every access rather than kept
		/// in a field.
		/// </summary>
		private ISettings _appSettings => CrossSettings.Current;

		public string JwtToken {
			get => _appSettings.GetValueOrDefault(nameof(JwtToken), string.Empty);
			set => _appSettings.AddOrUpdateValue(nameof(JwtToken), value);
		}

		public string AuthUrl {
			// A stored value overrides the build-time default; until one is set the getter returns
			// BuildSettings.AuthUrl, and DeviceApiUrl works the same way.
			get => _appSettings.GetValueOrDefault(nameof(AuthUrl), BuildSettings.AuthUrl);
			set => _appSettings.AddOrUpdateValue(nameof(AuthUrl), value);
		}

		public string DeviceApiUrl {
			get => _appSettings.GetValueOrDefault(nameof(DeviceApiUrl), BuildSettings.DeviceApiUrl);
			set => _appSettings.AddOrUpdateValue(nameof(DeviceApiUrl), value);
		}

		public string DeviceId {
			// Empty until activation stores it; LoginViewModel sends the user to the activation
			// page while DeviceId or UserId is empty.
			get => _appSettings.GetValueOrDefault(nameof(DeviceId), string.Empty);
			set => _appSettings.AddOrUpdateValue(nameof(DeviceId), value);
		}

		public bool CanTrack {
			// Defaults to true, so tracking counts as allowed until something stores false.
			get => _appSettings.GetValueOrDefault(nameof(CanTrack), true);
			set => _appSettings.AddOrUpdateValue(nameof(CanTrack), value);
		}

		public string UserId {
			get => _appSettings.GetValueOrDefault(nameof(UserId), string.Empty);
			set => _appSettings.AddOrUpdateValue(nameof(UserId), value);
		}

		public string DeviceName {
			// The default is built at read time from the device model and OS version joined by one
			// space, and it is not saved until the setter runs.
			get => _appSettings.GetValueOrDefault(nameof(DeviceName), CrossDeviceInfo.Current.Model + " " + CrossDeviceInfo.Current.Version);
			set => _appSettings.AddOrUpdateValue(nameof(DeviceName), value);
		}

		public bool FirstTimeUse {
			get => _appSettings.GetValueOrDefault(nameof(FirstTimeUse), true);
			set => _appSettings.AddOrUpdateValue(nameof(FirstTimeUse), value);
		}

		public string Username {
			// Credentials go to secure storage, not plain settings; the getter and setter wait
			// synchronously for the read and the write.
			get => SecureStorage.GetAsync(nameof(Username)).Result;
			set => SecureStorage.SetAsync(nameof(Username), value).Wait();
		}

		public string Password {
			// Blocks the caller until the secure-storage task completes.
			get => SecureStorage.GetAsync(nameof(Password)).Result;
			set => SecureStorage.SetAsync(nameof(Password), value).Wait();
		}

		public string PushRegistrationId {
			// Empty until a push token is stored; LoginViewModel polls this property until it is
			// no longer blank.
			get => _appSettings.GetValueOrDefault(nameof(PushRegistrationId), string.Empty);
			set => _appSettings.AddOrUpdateValue(nameof(PushRegistrationId), value);
		}

		/// <summary>
		/// Not persisted: 1 on Android and 2 on every other platform, sent as systemVendor in the
		/// activation link.
		/// </summary>
		public int SystemVendor => Device.RuntimePlatform == Device.Android ? 1 : 2;
		public string SystemVersion => CrossDeviceInfo.Current.Version;
		public string AppVersion {
			get => _appSettings.GetValueOrDefault(nameof(AppVersion), string.Empty);
			set => _appSettings.AddOrUpdateValue(nameof(AppVersion), value);
		}

		public bool CanDoLocationTracking {
			// Defaults to false, unlike CanTrack.
			get => _appSettings.GetValueOrDefault(nameof(CanDoLocationTracking), false);
			set => _appSettings.AddOrUpdateValue(nameof(CanDoLocationTracking), value);
		}

		public int LastStoredLocationTimestamp {
			// Returns 0 when no location has been stored yet.
			get => _appSettings.GetValueOrDefault(nameof(LastStoredLocationTimestamp), 0);
			set => _appSettings.AddOrUpdateValue(nameof(LastStoredLocationTimestamp), value);
		}

		public double LastStoredLocationLat {
			// Returns 0 when nothing is stored, which reads the same as a real zero coordinate.
			get => _appSettings.GetValueOrDefault(nameof(LastStoredLocationLat), 0d);
			set => _appSettings.AddOrUpdateValue(nameof(LastStoredLocationLat), value);
		}

		public double LastStoredLocationLng {
			get => _appSettings.GetValueOrDefault(nameof(LastStoredLocationLng), 0d);
			set => _appSettings.AddOrUpdateValue(nameof(LastStoredLocationLng), value);
		}
	}
}
