using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Maps;

using Allevex.Mobile.Services.Permission;
using Allevex.Mobile.Services.DeviceGroup.Model;
using Allevex.Mobile.ViewModels;
using Xamarin.Forms.Xaml;
using Allevex.Mobile.Helpers;

namespace Allevex.Mobile.Views
{
	[DesignTimeVisible(false)]
	public partial class HomePage : ContentPage
	{
		readonly IPermissionService _permissions;
		readonly HomeViewModel _viewModel;
		static App.OnAppResumedHandler _onAppResumed;

		public HomePage()
		{
			// InitializeComponent builds the XAML, including the HomeViewModel BindingContext, so
			// it must run before the view model is read below; it also creates map and
			// permissionBanner.
			InitializeComponent();
			_permissions = DependencyService.Get<IPermissionService>();

			//make sure the map does not zoom out when pins are refreshed
			map.MoveToLastRegionOnLayoutChange = false;

			//get access to the view model
			if (BindingContext is HomeViewModel viewModel)
			{
				// Other handlers use _viewModel without null checks, so they depend on the XAML
				// setting a HomeViewModel as BindingContext.
				_viewModel = viewModel;
			}

			// Permissions are rechecked (and the banner updated) on every resume, e.g. after
			// returning from the settings screen; a new HomePage replaces the handler of the last.
			App.OnAppResumed -= _onAppResumed;
			_onAppResumed = async (s) =>
			{
				await CheckPermissions();
			};
			App.OnAppResumed += _onAppResumed;
		}

		public async Task<bool> CheckPermissions()
		{
			var permissionsEnabled = await _permissions.CheckLocationPermissions();

			// The banner with the permission button shows only while location permission is
			// missing.
			permissionBanner.IsVisible = !permissionsEnabled;

			return permissionsEnabled;
		}

		private async void GivePermission_Clicked(object sender, EventArgs e)
		{
            // iOS 13+ and Android 10+ get their own request flows; older versions check, request,
            // and fall back to opening settings when the request is refused.
            if (Xamarin.Essentials.DeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.iOS && 
                Xamarin.Essentials.DeviceInfo.Version.Major >= 13)
            {
                await _viewModel.AlternatePermissionFlow();
            }
            else if(Xamarin.Essentials.DeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.Android &&
                Xamarin.Essentials.DeviceInfo.Version.Major >= 10)
            {
                await _permissions.RequestWhenInUseThenAlwaysPermissions();
			}
            else
            {
                bool permissionsEnabled = await CheckPermissions();

                //if the user does not have permissions enabled ask
                if (!permissionsEnabled)
                {
                    bool hasNewPermissions = await _permissions.RequestLocationPermissions();

                    //request permissions
                    if (!hasNewPermissions)
                    {
                        //send user to settings as they need to change it manually
                        _permissions.OpenPermissionSettings();
                    }
                }
            }

			//check if we have internet
			bool internet = await _viewModel.HasInternetConnection();
			// The result is reused as a combined flag: it ends up true only when there is internet
			// and permission is granted.
			if (internet)
			{
				//because the above call returns true even if the permissions are not given
				//we need to check them again
				internet = await CheckPermissions();
			}

			if (internet)
			{
				//force the device location out again
				//now they have given permissions
				await _viewModel.StartLocationTracking();

				// Pins are reloaded after tracking starts so this device's new location can
				// appear.
				await LoadDevicesLocations();
			}
		}

		//this will be called when the page appears
		protected override async void OnAppearing()
		{
			base.OnAppearing();

			// The view model is notified first, before the internet check, so it runs even when
			// offline.
			_viewModel.OnAppearing();

			//only load and process devices when there is an internet connection
			if (await _viewModel.HasInternetConnection())
			{
				//load devices
				await LoadDevicesLocations();

				//only need to send location when we have an internet connection
				//this is because it might not be synced if we are back online
				//also only send locations when permissions are given
				if (await CheckPermissions())
				{
					await _viewModel.StartLocationTracking();
				}
			}
		}

		//this method loads devices from cache and
		//centers the map around the pins - if they have a location
		private async Task LoadDevicesLocations()
		{
			//wait for the devices to be loaded
			await _viewModel.GetDevices();

			//remove old pins
			map.Pins.Clear();
			// Both collections are cleared and filled together, so CustomPins.Count() matches the
			// number of pins shown.
			map.CustomPins.Clear();

			//only continue if there are devices
			if (_viewModel.Devices != null)
			{
				//add new pins from devices
				foreach (var device in _viewModel.Devices)
				{
					//make sure the device has a pin(only show customers with locations)
					if (device.CustomPin != null)
					{
						map.CustomPins.Add(device.CustomPin);
						map.Pins.Add(device.CustomPin);
					}
				}

				//center the map so all pins are within the view
				if (map.CustomPins.Count() == 1)
				{
					// A single pin gives no spread to fit, so a fixed 5-mile radius around it is
					// used instead.
					var pos = (from p in map.CustomPins
							   select p.Position).FirstOrDefault();

					map.MoveToRegion(MapSpan.FromCenterAndRadius(pos, Distance.FromMiles(5)));
				}
				else
				{
					//set map position based on all coordinates
					var (center, radius) = DistanceCalculator.CalculateRegion((from p in map.CustomPins
																			   select p.Position).ToList() ?? new System.Collections.Generic.List<Position>());
					// With zero pins an empty list is passed to CalculateRegion, so it must handle
					// an empty list.
					map.MoveToRegion(MapSpan.FromCenterAndRadius(
						center,
						Distance.FromMiles(radius)));
				}
			}
		}

		//when a user clicks on a list item
		//show it on the map
		private void MoveToDevicePin(object sender, ItemTappedEventArgs e)
		{
			// A tapped item that is not a DeviceModel gives null and is ignored.
			var device = e.Item as DeviceModel;

			//if the device is not null, and they have out a location
			//move the map to that location
			if (device != null)
			{
				//figure out if the pin can be added
				if (device.CustomPin?.Position != null)
				{
					//move the map
					map.MoveToRegion(MapSpan.FromCenterAndRadius(
							device.CustomPin.Position, Distance.FromKilometers(1)));
				}
			}
		}

		//this is called when a user does a pull to refresh
		private async void DeviceList_Refreshing(object sender, EventArgs e)
		{
			//start the load
			if (sender is ListView deviceList)
			{
				// Set by hand because pull-to-refresh is handled here, not through a command; it
				// is reset once loading finishes.
				deviceList.IsRefreshing = true;

				//load devices
				await LoadDevicesLocations();

				//end refresh
				deviceList.IsRefreshing = false;
			}
		}

		//this is called when a user taps on a device
		//in the list
		private void ViewDevice_Tapped(object sender, EventArgs e)
		{
			//extract the device
			var device = ((TappedEventArgs)e).Parameter as DeviceModel;

			//make sure it' not null
			if (device != null)
			{
				_viewModel.ViewDevice(device);
			}
		}

		//this is called when a user taps on the directions icon
		//in the list
		private void Directions_Tapped(object sender, EventArgs e)
		{
			//extract the device
			var device = ((TappedEventArgs)e).Parameter as DeviceModel;

			//make sure it' not null
			if (device != null)
			{
				_viewModel.OpenDirections(device);
			}
		}

		void ToggleMap_Clicked(object sender, EventArgs e)
		{
			if (map.MapType == MapType.Street)
			{
				map.MapType = MapType.Satellite;

				// Only the button for the other map type is shown, so exactly one of SatelliteBtn
				// and StreetBtn is visible, as set in the XAML.
				SatelliteBtn.IsVisible = false;
				StreetBtn.IsVisible = true;
			}
			else
			{
				map.MapType = MapType.Street;

				StreetBtn.IsVisible = false;
				SatelliteBtn.IsVisible = true;
			}
		}
	}
}
