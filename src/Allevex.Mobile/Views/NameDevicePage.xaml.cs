/*
 * Lets the user name a device: Shell navigation supplies a URL-decoded family code to the view
 * model that the XAML sets as binding context, and entry completion and page appearance are
 * forwarded to it.
 */
using Allevex.Mobile.i18n;
using Allevex.Mobile.ViewModels;
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace Allevex.Mobile.Views
{
    [DesignTimeVisible(false)]
    [QueryProperty(nameof(FamilyCode), "familyCode")]
    public partial class NameDevicePage : ContentPage
    {

        private readonly NameDeviceViewModel _viewModel;

        public NameDevicePage()
        {
            // Must run before the BindingContext check, because the XAML it loads assigns that
            // context.
            InitializeComponent();
            if (this.BindingContext is NameDeviceViewModel vm)
            {
                _viewModel = vm;
            }
        }

        public string FamilyCode
        {
            set
            {
                if (_viewModel != null)
                {
                    // Query values arrive escaped, so "a%20b" becomes "a b".
                    _viewModel.FamilyCode = Uri.UnescapeDataString(value);
                }

            }
        }

        private void DeviceName_Entered(object sender, System.EventArgs e)
        {
            // Completing the entry runs the Next control's command with no parameter, so it acts
            // the same as pressing Next.
            Next.Command.Execute(null);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();
        }

    }
}
