/*
 * Takes the view model that the XAML created and passes OnAppearing on to it.
 */
using Xamarin.Forms;
using Allevex.Mobile.ViewModels;

namespace Allevex.Mobile.Views
{
    public partial class SettingsPage : ContentPage
    {
        private readonly SettingsViewModel _viewModel;

        public SettingsPage()
        {
            InitializeComponent();

            // The view model is created by the XAML BindingContext during InitializeComponent.
            if (BindingContext is SettingsViewModel vm)
            {
                _viewModel = vm;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Needs the XAML to set a SettingsViewModel as BindingContext. Otherwise _viewModel is
            // null and this call throws NullReferenceException.
            _viewModel.OnAppearing();
        }
    }
}
