/*
 * Takes the view model that the XAML created and passes OnAppearing on to it.
 */
using Xamarin.Forms;
using Allevex.Mobile.ViewModels;

namespace Allevex.Mobile.Views
{
    public partial class LandingPage : ContentPage
    {
        private readonly LandingViewModel _viewModel;

        public LandingPage()
        {
            InitializeComponent();

            // The view model is created by the XAML BindingContext during InitializeComponent.
            if (BindingContext is LandingViewModel vm)
            {
                _viewModel = vm;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Needs the XAML to set a LandingViewModel as BindingContext. Otherwise _viewModel is
            // null and this call throws NullReferenceException.
            _viewModel.OnAppearing();
        }
    }
}
