using Allevex.Mobile.Service.Device;
using Allevex.Mobile.Settings;
using Microsoft.AppCenter.Analytics;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace Allevex.Mobile.ViewModels {
	public class LoginViewModel : ViewModelBase {

		private readonly IDeviceService _deviceService;

		public LoginViewModel(INavigationService navigationService, IDeviceService deviceService, IAppSettings settings)
			: base(settings, navigationService) {
			_deviceService = deviceService;
		}

		public void OnAppearing(WebView webView) {
			var link = $"{BuildSettings.WebsiteUrl}tracking"; // Redirect to Tracking Page

			// Either id missing means the device isn't activated yet, so the activation page loads
			// with device details in its query string; otherwise the tracking page loads.
			if (String.IsNullOrEmpty(AppSettings.DeviceId) || String.IsNullOrEmpty(AppSettings.UserId)) {
				// Setup activation url
				link = $"{BuildSettings.WebsiteUrl}activate";
				link += $"?pushRegistrationId={AppSettings.PushRegistrationId}&systemVendor={AppSettings.SystemVendor}";
				link += $"&systemVersion={AppSettings.SystemVersion}&latestAppVerion={AppSettings.AppVersion}";

				if (BuildSettings.IsDebug) {
					link += "&dbg=1";
				}

				// An empty push id doesn't block activation; it is only recorded for diagnostics.
				if (String.IsNullOrWhiteSpace(AppSettings.PushRegistrationId)) {
					Analytics.TrackEvent("device.Actiavtion: PushRegistrationId is empty");
				}
			}

			webView.Source = link;
		}

		public async void ConfigureSettings(string userId, string deviceId, bool canTrack) {
			if (!canTrack) {
				// If user unlinked their account, tracking is turned off,
				// otherwise the user is told that the link succeeded

				if (String.IsNullOrEmpty(userId) && String.IsNullOrEmpty(deviceId)) {
					// Both ids empty with tracking off means an unlink, so no success popup is
					// shown.
					AppSettings.CanTrack = false;
				} else {
					var popup = new PopupViews.LinkSuccess();
					await PopupNavigation.Instance.PushAsync(popup);
				}
			}

			// If userId and deviceId is empty, then we are using a new device for the first time

			if (String.IsNullOrEmpty(AppSettings.DeviceId) && String.IsNullOrEmpty(AppSettings.UserId)) {
				// Ids are only stored when none are saved yet; later calls never overwrite them.
				AppSettings.UserId = userId;
				AppSettings.DeviceId = deviceId;
				AppSettings.CanTrack = canTrack;

				// Need to retry, push token needs time to generate, so wait a bit!
				await Task.Run(async () => {
					// 480 checks 250 ms apart is 120 seconds; registration still runs if the id
					// never arrives.
					var iterations = 0;

					while (String.IsNullOrWhiteSpace(AppSettings.PushRegistrationId)) {
						// Wait a quarter of a second before checking again
						await Task.Delay(250);

						// Give up after two minutes
						if (++iterations >= 480) {
							break;
						}
					}

					Analytics.TrackEvent("After device actiavtion: RegisterForNotifications", new Dictionary<string, string> { { "IterationsWaited", iterations.ToString() } });
					await _deviceService.RegisterForNotifications();
				});

				// Runs after the awaited wait loop, so navigation happens only after registration
				// has been attempted.
				if (!AppSettings.CanTrack) {
					await NavigationService.NavigateAsync("/NavigationPage/MainPage");
				}
			}
		}
	}
}
