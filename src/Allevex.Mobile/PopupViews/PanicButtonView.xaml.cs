/*
 * Popup that sends a panic alert each time it appears and offers buttons to call an emergency
 * number or cancel the alert. The constructor fixes the email that both the send and the cancel
 * use, trimmed. Failures are shown to the user as alerts instead of being rethrown.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Allevex.Mobile.Infrastructure;
using Allevex.Mobile.Service.Location;
using Allevex.Mobile.Service.PanicAlert;
using Allevex.Mobile.Settings;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Allevex.Mobile.PopupViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PanicButtonView : PopupPage
    {
        readonly IPanicAlertService _panic;
        readonly ILocationStorageService _locations;
        /// <summary>
        /// Shared by OpenDialer and CancelAlert so that neither runs while CancelAlert is awaiting.
        /// </summary>
        bool _isBusy;
        string _email;

        public PanicButtonView(ILocationStorageService locations, IPanicAlertService panic)
        {
            InitializeComponent();

            _locations = locations;
            _panic = panic;

            var appSettings = new AppSettings();

            _isBusy = false;
            // Task.Run with .Result blocks the constructor until the lookup finishes; an exception
            // from the lookup comes out wrapped in an AggregateException.
            var panicAlertEmail = Task.Run(panic.GetAccountHolderEmailAddress).Result;
            if (EmailHelper.IsValid(panicAlertEmail))
            {
                _email = panicAlertEmail;
            }
            else
            {
                // Used when the looked-up address is null or fails the loose check in
                // EmailHelper.IsValid.
                _email = appSettings.Username;
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                // Sends the trimmed email with the latest stored reading; a failure shows an alert
                // and closes the popup.
                await _panic.SendPanicAlert(_email.Trim(), _locations.LatestLocation());
            }
            catch (Exception)
            {
                await DisplayAlert("Failed to send panic alert", "We were unable to send the panic alert, please check your network connection and try again.", "OK");
                // Closes the popup after a failed send, so the cancel button cannot be used
                // without an active alert.
                OnClose(null, null);
            }
        }

        // Does the same thing as the button so they both share close logic
        public async void OnClose(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }

        public void OpenDialer(object s, EventArgs e)
        {
            // Returns at once while CancelAlert is in progress, because that handler holds the
            // flag across its awaits.
            if (_isBusy) return;

            _isBusy = true;

            Device.OpenUri(new Uri($"tel:{_panic.RegionToEmergencyContactNumber(RegionInfo.CurrentRegion)}"));

            _isBusy = false;
        }

        public async void CancelAlert(object s, EventArgs e)
        {
            if (_isBusy) return;

            _isBusy = true;

            try
            {
                await _panic.CancelPanicAlert(_email.Trim());

                await DisplayAlert("Cancelled panic alert", "The panic alert has been cancelled.", "OK");
                // Cleared before closing, so the flag does not stay set on the success path.
                _isBusy = false;

                OnClose(null, null);
            }
            catch (Exception)
            {
                _isBusy = false;
                await DisplayAlert("Failed to cancel panic alert", "We were unable to cancel the panic alert, pleae check your network connection and try again.", "OK");
            }
        }
    }
}
