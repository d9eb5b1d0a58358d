/*
 * Takes the view model that the XAML created and awaits its OnAppearing each time the page
 * appears.
 */
using Xamarin.Forms;
using Allevex.Mobile.ViewModels;

namespace Allevex.Mobile.Views
{
    public partial class PackagesPage : ContentPage
    {
        private readonly PackagesPageViewModel _viewModel;

        public PackagesPage()
        {
            InitializeComponent();

            // The view model is created by the XAML BindingContext during InitializeComponent.
            if (BindingContext is PackagesPageViewModel vm)
            {
                _viewModel = vm;
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The override must return void, so it is async void. This call runs after
            // base.OnAppearing and needs a PackagesPageViewModel from the XAML.
            await _viewModel.OnAppearing();
        }
    }
}
