/*
 * Creates, edits and deletes a named place that has a center and a radius. An empty PlaceId means
 * a new place, so OnAppearing centers on the current device location. Otherwise OnAppearing loads
 * the stored place, and its radius becomes InitialZoom. After these values are set, the page is
 * called back. SavePlace then takes the map position and zoom, validates them, and creates or
 * updates the place. Saving and deleting both need the family and device ids from settings.
 */
using Allevex.Mobile.Data;
using Allevex.Mobile.i18n;
using Allevex.Mobile.Services.Dialog;
using Allevex.Mobile.Services.Firebase;
using Allevex.Mobile.Services.Http;
using Allevex.Mobile.Services.Locations;
using Allevex.Mobile.Services.Place;
using Allevex.Mobile.Services.Place.Model;
using Allevex.Mobile.Settings;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Allevex.Mobile.ViewModels
{
    public class PlaceEditViewModel : BaseViewModel
    {
        private readonly Database _db;
        private readonly IAllevexSettings _settings;
        private readonly ILocationTrackerService _location;
        private readonly IPlacesService _places;
        private readonly IDialogService _dialog;
        private readonly IFirebaseAnalyticsService _firebaseAnalyticsService;
        /// <summary>
        /// The map zoom is stored as the place radius in meters, and values above this limit are
        /// refused when saving.
        /// </summary>
        private const int MaxRadiusInMeters = 10000;
        private string _placeName;
        private Guid _placeId;
        private Position _initialPosition;
        private double _initialZoom;

        public ICommand DeleteCommand { get; }

        public PlaceEditViewModel()
        {
            _db = new Database();
            _settings = DependencyService.Get<IAllevexSettings>();
            _location = DependencyService.Get<ILocationTrackerService>();
            _places = DependencyService.Get<IPlacesService>();
            _dialog = DependencyService.Get<IDialogService>();
            _firebaseAnalyticsService = DependencyService.Get<IFirebaseAnalyticsService>();
            DeleteCommand = new Command(async () => await DeletePlace());
        }

        private async Task DeletePlace()
        {
            // Deletion happens only after confirmation. If either id is missing or the delete
            // fails, nothing is shown and the page stays open.
            if (await _dialog.Query(Place.EditTitle, Place.AreYouSureDelete, "OK", "Cancel"))
            {
                if (_settings.GetFamilyGuid(out Guid familyId) &&
                _settings.GetDeviceGuid(out Guid deviceId))
                {
                    var deleteResult = await _places.Delete(PlaceId, familyId, deviceId);

                    if (deleteResult.IsSuccess)
                    {
                        await Shell.Current.GoToAsync("..");
                    }
                }
            }
        }

        /// <summary>
        /// This method is async void, so callers cannot await it. The onAfterLocation callback is
        /// the only signal that InitialPosition and InitialZoom are ready, and it runs even if
        /// loading the place failed.
        /// </summary>
        public async void OnAppearing(Action onAfterLocation)
        {
            _firebaseAnalyticsService.SetCurrentScreen("place_edit", nameof(PlaceEditViewModel));

            if (PlaceId == Guid.Empty)
            {
                // A new place starts at the device's current coordinates, converted to double for
                // the map Position, with a default zoom of 100.
                var loc = await _location.GetLocationAsync(Xamarin.Essentials.GeolocationAccuracy.Default);
                InitialPosition = new Position((double)loc.Lat, (double)loc.Lng);
                InitialZoom = 100d;
            }
            else
            {
                if (_settings.GetFamilyGuid(out Guid familyId))
                {
                    var place = await _places.Get(PlaceId, familyId);

                    if (place.IsSuccess)
                    {
                        PlaceName = place.Data.Name;
                        InitialPosition = new Position((double)place.Data.Lat, (double)place.Data.Lng);
                        // The stored radius becomes the initial zoom, which mirrors SavePlace
                        // writing zoom back as Radius.
                        InitialZoom = (double)place.Data.Radius;
                    }
                }
            }

            onAfterLocation.Invoke();
        }

        public string PlaceName
        {
            get => _placeName;
            set => SetProperty(ref _placeName, value);
        }

        public Guid PlaceId
        {
            get => _placeId;
            set => SetProperty(ref _placeId, value);
        }

        public Position InitialPosition
        {
            get => _initialPosition;
            set => SetProperty(ref _initialPosition, value);
        }

        public double InitialZoom
        {
            get => _initialZoom;
            set => SetProperty(ref _initialZoom, value);
        }

        public async Task SavePlace(Position pos, double zoom)
        {
            // Checks run in order: name, then radius, then stored ids. Each failure shows an alert
            // and stops before any server call.
            if (string.IsNullOrWhiteSpace(PlaceName))
            {
                await Shell.Current.DisplayAlert(Place.FailedToSave, Place.NameIsEmpty, "Ok");
                return;
            }

            // For example, a zoom of 12000 is rejected, while 10000 passes because the comparison
            // is strictly greater.
            if(zoom > MaxRadiusInMeters)
            {
                await Shell.Current.DisplayAlert(i18n.Place.FailedToSave, i18n.Place.RadiusTooBig, "Ok");
                return;
            }

            if (_settings.GetDeviceGuid(out Guid deviceId) &&
                _settings.GetFamilyGuid(out Guid familyId))
            {
                // Map doubles are converted to decimal to fit the model's Lat, Lng and Radius
                // fields.
                var model = new PlaceModel
                {
                    Id = PlaceId,
                    CreatedBy = deviceId,
                    Name = PlaceName,
                    FamilyId = familyId,
                    Lat = (decimal)pos.Latitude,
                    Lng = (decimal)pos.Longitude,
                    Radius = (decimal)zoom
                };

                ApiResponse result;

                // The same Guid.Empty rule as in OnAppearing chooses between creating and
                // updating.
                if (PlaceId == Guid.Empty)
                {
                    result = await _places.Create(model);
                }
                else
                {
                    result = await _places.Update(model);
                }

                if(result.IsSuccess)
                {
                    // ".." pops back to the previous page only on success. On failure the server
                    // message is shown and the edits stay on screen.
                    await Shell.Current.GoToAsync("..");
                }
                else
                {
                    await Shell.Current.DisplayAlert(i18n.Place.FailedToSave, result.Message, "Ok");
                }
            }
            else
            {
                await _dialog.Alert(Global.SomethingWentWrong, Place.CannotSave, "OK");
            }
        }
    }
}
