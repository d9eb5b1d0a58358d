/*
 * Takes the view model that the XAML created and passes OnAppearing on to it.
 */
using Xamarin.Forms;
using Allevex.Mobile.ViewModels;

namespace Allevex.Mobile.Views
{
    public partial class ShareFamilyCodePage : ContentPage
    {
        private readonly ShareFamilyCodeViewModel _viewModel;

        public ShareFamilyCodePage()
        {
            InitializeComponent();

            // The view model is created by the XAML BindingContext during InitializeComponent.
            if (BindingContext is ShareFamilyCodeViewModel vm)
            {
                _viewModel = vm;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Needs the XAML to set a ShareFamilyCodeViewModel as BindingContext. Otherwise
            // _viewModel is null and this call throws NullReferenceException.
            _viewModel.OnAppearing();
        }
    }
}
