/*
 * Takes the view model that the XAML created, passes OnAppearing on to it, and sends each tapped
 * place to PlaceTapped.
 */
using Xamarin.Forms;
using Allevex.Mobile.Services.Place.Model;
using Allevex.Mobile.ViewModels;

namespace Allevex.Mobile.Views
{
    public partial class PlacesPage : ContentPage
    {
        private readonly PlacesPageViewModel _viewModel;

        public PlacesPage()
        {
            InitializeComponent();

            // The view model is created by the XAML BindingContext during InitializeComponent.
            if (BindingContext is PlacesPageViewModel vm)
            {
                _viewModel = vm;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Needs the XAML to set a PlacesPageViewModel as BindingContext. Otherwise _viewModel
            // is null and this call throws NullReferenceException.
            _viewModel.OnAppearing();
        }

        private async void Places_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Taps on items that are not a PlaceModel are ignored.
            if (e.Item is PlaceModel place)
            {
                await _viewModel.PlaceTapped(place);
            }
        }
    }
}
