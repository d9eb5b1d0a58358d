/*
 * Backs the main page. The constructor decides from the stored ids whether the device is linked
 * and wires five commands to their handlers. Three handlers push popups, and the panic and share
 * popups get the injected location storage and services. The others navigate, and LinkToFamily
 * turns tracking back on before it opens the login page.
 */
using Allevex.Mobile.PopupViews;
using Allevex.Mobile.Settings;
using Allevex.Mobile.Service.PanicAlert;
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using System;
using Allevex.Mobile.Service.Location;
using Allevex.Mobile.Service.ShareLocation;

namespace Allevex.Mobile.ViewModels {
	public class MainPageViewModel : ViewModelBase {
		private readonly ILocationStorageService _locations;
		private readonly IPanicAlertService _panic;
		private readonly IShareLocationService _share;

		private bool _linked;

		public MainPageViewModel(INavigationService navigationService, IAppSettings settings, ILocationStorageService locations, IPanicAlertService panic, IShareLocationService share) : base(settings, navigationService) {
			// Linked only when both UserId and DeviceId are non-empty; it is computed once here,
			// so later changes to the settings do not update it.
			Linked = (!String.IsNullOrEmpty(settings.UserId) && !String.IsNullOrEmpty(settings.DeviceId));

			_locations = locations;
			_panic = panic;
			_share = share;

			UnpaidPanicButtonCommand = new DelegateCommand(UnpaidPopUp);
			PaidPanicButtonCommand = new DelegateCommand(PaidPopUp);
			ViewLocationHistoryButtonCommand = new DelegateCommand(ViewLocationHistory);
			ShareLocationButtonCommand = new DelegateCommand(ShareLocationClicked);
			LinkToFamilyButtonCommand = new DelegateCommand(LinkToFamily);
		}

		public DelegateCommand UnpaidPanicButtonCommand { get; private set; }

		public async void UnpaidPopUp() {
			var popup = new UnpaidMessageView();
			await PopupNavigation.Instance.PushAsync(popup);
		}

		public DelegateCommand PaidPanicButtonCommand { get; private set; }

		public async void PaidPopUp() {
			var popup = new PanicButtonView(_locations, _panic);
			await PopupNavigation.Instance.PushAsync(popup);
		}

		public DelegateCommand ShareLocationButtonCommand { get; private set; }

		private async void ShareLocationClicked() {
			var popup = new ShareLocationView(_locations, _share);
			await PopupNavigation.Instance.PushAsync(popup);
		}

		public bool Linked { 
			get { return _linked; } 
			// Prism's SetProperty raises PropertyChanged for Linked only when the new value
			// differs from the stored one.
			set { SetProperty(ref _linked, value); }
		}

		/// <summary>
		/// Derived from Linked on each read, with no backing field of its own.
		/// </summary>
		public bool Unlinked { get { return !Linked; } }

		public DelegateCommand LinkToFamilyButtonCommand { get; private set; }

		public void LinkToFamily() {
			// CanTrack is set to true before the Login route opens; LoginViewModel sets it back to
			// false only for an unlink that comes with empty ids.
			AppSettings.CanTrack = true;
			NavigationService.NavigateAsync("Login");
		}

		public DelegateCommand ViewLocationHistoryButtonCommand { get; private set; }

		public void ViewLocationHistory() {
			NavigationService.NavigateAsync("LocationHistory");
		}
	}
}
