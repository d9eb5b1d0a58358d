/*
 * Takes the view model that the XAML created and passes OnAppearing on to it.
 */
using Xamarin.Forms;
using Allevex.Mobile.ViewModels;

namespace Allevex.Mobile.Views
{
    public partial class NotificationsPage : ContentPage
    {
        private readonly NotificationsPageViewModel _viewModel;

        public NotificationsPage()
        {
            InitializeComponent();

            // The view model is created by the XAML BindingContext during InitializeComponent.
            if (BindingContext is NotificationsPageViewModel vm)
            {
                _viewModel = vm;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Needs the XAML to set a NotificationsPageViewModel as BindingContext. Otherwise
            // _viewModel is null and this call throws NullReferenceException.
            _viewModel.OnAppearing();
        }
    }
}
