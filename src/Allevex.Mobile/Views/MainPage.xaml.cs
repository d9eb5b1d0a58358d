/*
 * Shows a map centred on the most recently stored location whenever the page appears, and
 * collapses the map's grid row when no location is stored. The storage service is passed in
 * through the constructor and read on each appearance.
 */
using Allevex.Mobile.Service;
using Allevex.Mobile.Service.Location;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Maps;

namespace Allevex.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        private ILocationStorageService _locationStoreService;
        
        public MainPage(ILocationStorageService locationStoreService)
        {
            _locationStoreService = locationStoreService;

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // Read on every appearance rather than once in the constructor, so a location stored
            // while the page was off screen is picked up.
            var latestLocation = _locationStoreService.LatestLocation();

            if (latestLocation != null)
            {
                var position = new Position(latestLocation.Lat, latestLocation.Lng);
                // Frames about a tenth of a mile around the stored position; the row and map may
                // have been hidden on an earlier appearance.
                MainGrid.RowDefinitions[0].Height = 300;
                LocationMap.IsVisible = true;
                LocationMap.MoveToRegion(MapSpan.FromCenterAndRadius(position, Distance.FromMiles(0.1)));
            }
            else
            {
                // A zero height collapses the map's row, so the row takes no space while the map
                // is hidden.
                MainGrid.RowDefinitions[0].Height = 0;
                LocationMap.IsVisible = false;
            }
        }
    }
}
