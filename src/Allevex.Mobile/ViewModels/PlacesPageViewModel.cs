/*
 * Loads the family's saved places from the places service into a bindable list and sends the user
 * to the edit page to add or change one. OnAppearing logs the screen to analytics and then calls
 * Refresh, and RefreshCommand calls the same Refresh, so both paths set the same busy and empty
 * flags. Adding opens PlaceEditPage with no query, while a tap adds the place's Id as placeId.
 */
using Allevex.Mobile.Services.DeviceGroup;
using Allevex.Mobile.Services.DeviceGroup.Model;
using Allevex.Mobile.Services.Firebase;
using Allevex.Mobile.Services.Place;
using Allevex.Mobile.Services.Place.Model;
using Allevex.Mobile.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Allevex.Mobile.ViewModels
{
    /// <summary>
    /// Lists the family's saved places. NoPlaces drives the empty-state view.
    /// </summary>
    public class PlacesPageViewModel : BaseViewModel
    {
        private readonly IDeviceService _device;
        private readonly IAllevexSettings _settings;
        private readonly IFirebaseAnalyticsService _firebaseAnalyticsService;
        private readonly IPlacesService _placesService;

        private IEnumerable<PlaceModel> _places;
        private bool _noPlaces;
        private bool _isBusy;

        public ICommand AddPlaceClickedCommand { get; }
        public ICommand RefreshCommand { get; }

        public PlacesPageViewModel()
        {
            _device = DependencyService.Get<IDeviceService>();
            _settings = DependencyService.Get<IAllevexSettings>();
            _firebaseAnalyticsService = DependencyService.Get<IFirebaseAnalyticsService>();
            _placesService = DependencyService.Get<IPlacesService>();

            // No placeId is passed here, unlike PlaceTapped, so this route opens the editor
            // without an existing place.
            AddPlaceClickedCommand = new Command(async () => await Shell.Current.GoToAsync("PlaceEditPage"));
            RefreshCommand = new Command(async () => await Refresh());
        }

        /// <summary>
        /// Async void, so exceptions from Refresh are not seen by the caller.
        /// </summary>
        public async void OnAppearing()
        {
            _firebaseAnalyticsService.SetCurrentScreen("Places", nameof(PlacesPageViewModel));
            await Refresh();
        }

        /// <summary>
        /// NoPlaces is set to true first and only cleared when the list has items. A failed request
        /// keeps the previous Places, so an old list can still clear the flag.
        /// </summary>
        public async Task Refresh()
        {
            // IsBusy is cleared at the end only, after the request finishes.
            IsBusy = true;
            NoPlaces = true;

            // Without a family id nothing is fetched, and the page shows as empty.
            if (_settings.GetFamilyGuid(out Guid familyId))
            {
                var result = await _placesService.List(familyId);

                if (result.IsSuccess)
                {
                    Places = result.Data;
                }

                if (Places != null && Places.Any())
                {
                    NoPlaces = false;
                }
            }

            IsBusy = false;
        }

        public IEnumerable<PlaceModel> Places
        {
            get => _places;
            // The setter is private, so only Refresh replaces the list, and only with a successful
            // result.
            private set => SetProperty(ref _places, value);
        }

        public bool NoPlaces
        {
            get => _noPlaces;
            set => SetProperty(ref _noPlaces, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public async Task PlaceTapped(PlaceModel model)
        {
            // The Guid's default string form becomes the placeId query value in the route.
            await Shell.Current.GoToAsync($"PlaceEditPage?placeId={model.Id}");
        }
    }
}
