/*
 * Takes the view model that the XAML created and awaits its OnAppearing each time the page
 * appears.
 */
using Xamarin.Forms;
using Allevex.Mobile.ViewModels;

namespace Allevex.Mobile.Views
{
    public partial class PermissionRequestPage : ContentPage
    {
        private readonly PermissionRequestViewModel _viewModel;

        public PermissionRequestPage()
        {
            InitializeComponent();

            // The view model is created by the XAML BindingContext during InitializeComponent.
            if (BindingContext is PermissionRequestViewModel vm)
            {
                _viewModel = vm;
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The override must return void, so it is async void. This call runs after
            // base.OnAppearing and needs a PermissionRequestViewModel from the XAML.
            await _viewModel.OnAppearing();
        }
    }
}
