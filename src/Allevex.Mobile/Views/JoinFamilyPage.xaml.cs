/*
 * Gives a Xamarin.Forms page its view model from the binding context once the page's XAML has
 * loaded, and passes each appearance of the page on to that view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Allevex.Mobile.ViewModels;

namespace Allevex.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JoinFamilyPage : ContentPage
    {
        private readonly JoinFamilyViewModel _viewModel;

        public JoinFamilyPage()
        {
            InitializeComponent();

            // Read only after InitializeComponent has loaded the XAML, so any binding context it
            // sets is in place.
            if (BindingContext is JoinFamilyViewModel viewModel)
            {
                _viewModel = viewModel;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            _viewModel.OnAppearing();
        }
    }
}
