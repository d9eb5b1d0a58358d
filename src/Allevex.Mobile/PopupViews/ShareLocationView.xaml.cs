/*
 * A popup that emails the device's latest stored location to an address the user types.
 * SendLocations validates the trimmed address, sends it through the share service, shows an alert
 * with the result and then closes the popup. While that runs, IsBusy disables the input, hides the
 * buttons and blocks dismissal.
 */
using System;
using System.Collections.Generic;
using Allevex.Mobile.Infrastructure;
using Allevex.Mobile.Service.Location;
using Allevex.Mobile.Service.Location.Model;
using Allevex.Mobile.Service.ShareLocation;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Allevex.Mobile.PopupViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ShareLocationView : PopupPage
	{
		private readonly IShareLocationService _share;
		private readonly ILocationStorageService _locations;
		private bool _isBusy;
		
		public ShareLocationView(ILocationStorageService locations, IShareLocationService share)
		{
			InitializeComponent();

			_locations = locations;
			_share = share;

			IsBusy = false;
		}

		public bool IsBusy
		{
			get => _isBusy;
			set
			{
				// Returning early on an unchanged value means the controls are touched only on a
				// real transition.
				if (_isBusy == value)
				{
					return;
				}

				_isBusy = value;
				if (_isBusy)
				{
					EmailAddress.IsEnabled = false;
					BusyIndicator.IsVisible = true;
					ShareButton.IsVisible = false;
					CloseButton.IsVisible = false;
				}
				else
				{
					EmailAddress.IsEnabled = true;
					BusyIndicator.IsVisible = false;
					ShareButton.IsVisible = true;
					CloseButton.IsVisible = true;
				}
			}
		}

		protected override bool OnBackgroundClicked()
		{
			return !IsBusy;
		}
		
		// True keeps the popup open: back closes it only while no send is in progress.
		protected override bool OnBackButtonPressed()
		{
			return IsBusy;
		}

		private async void SendLocations(object sender, EventArgs e)
		{
			// This stops a second tap from starting another send while the first is still awaited.
			if (IsBusy)
			{
				return;
			}

			IsBusy = true;
			
			string email = EmailAddress.Text?.Trim() ?? "";
			if (EmailHelper.IsValid(email))
			{
				// Only the latest stored location is shared, as a one-item list.
				var locations = new List<LocationsLatLngModel> { _locations.LatestLocation() };
				try
				{
					await _share.ShareLocations(email, locations);
					await DisplayAlert("Email sent", $"We've sent an email to \"{email}\" containing your exact location.\n\nThe recipient can use this to plan their route to you.", "OK");
				}
				catch (Exception)
				{
					await DisplayAlert("Failed to send email", $"We were unable to send the email, please check your network connection and try again.", "OK");
				}
				finally
				{
					// The popup closes after either alert, on success or failure; an invalid
					// address skips this and leaves it open for correction.
					OnClose(null, null);
				}
			}
			else
			{
				await DisplayAlert("Invalid email address", $"The email address you have entered seems to be invalid.", "OK");
			}

			// Every branch reaches this line, so the input and buttons come back even when the
			// popup stays open.
			IsBusy = false;
		}
		
		private async void OnClose(object sender, EventArgs e)
		{
			// This pops the topmost popup with animation.
			await PopupNavigation.Instance.PopAsync(true);
		}
	}
}
