/*
 * Lets the user enter a family code, check it with the device-group service and move on to naming
 * the device when the code exists. The code comes from the "familyCode" navigation query or, when
 * that is blank, from the code saved in settings at OnAppearing. JoinFamilyAsync raises IsLoading
 * for the length of the check and picks one of three outcomes: navigate, show an incorrect-code
 * alert or show the service's error message.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Allevex.Mobile.Services.DeviceGroup;
using Allevex.Mobile.Services.Dialog;
using Allevex.Mobile.Services.Firebase;
using Allevex.Mobile.Settings;
using Xamarin.Forms;

namespace Allevex.Mobile.ViewModels
{
    [QueryProperty(nameof(FamilyCode), "familyCode")]
    public class JoinFamilyViewModel : BaseViewModel
    {
        private readonly IDeviceGroupService _deviceGroup
            = DependencyService.Get<IDeviceGroupService>();
        private readonly IDialogService _dialog
            = DependencyService.Get<IDialogService>();
        private readonly IFirebaseAnalyticsService _firebaseAnalyticsService
            = DependencyService.Get<IFirebaseAnalyticsService>();
        private readonly IAllevexSettings _settings
            = DependencyService.Get<IAllevexSettings>();
        private string _familyCode;

        public ICommand NextCommand { get; }

        public JoinFamilyViewModel()
        {
            NextCommand = new Command(async () => await JoinFamilyAsync());
        }

        /// <summary>
        /// Three outcomes: code exists goes on to naming the device, code known missing (answered
        /// false or not found) shows the incorrect-code alert, anything else, such as a network or
        /// server error, shows the service message.
        /// </summary>
        private async Task JoinFamilyAsync()
        {
            IsLoading = true;
            // FamilyCode is sent exactly as held; a null or blank code is not stopped here and
            // goes to the service as is.
            var result = await _deviceGroup.ValidateGroupCodeExistsAsync(FamilyCode);
            if (result.IsSuccess && result.Data)
            {
                // The checked code is passed on in the query string under "familyCode", so the
                // next page gets the same value without reading settings.
                await Shell.Current.GoToAsync($"NameDevicePage?familyCode={FamilyCode}");
            }
            else if (result.IsSuccess || result.Status == HttpStatusCode.NotFound)
            {
                await _dialog.Alert(i18n.Join.IncorrectCodeTitle, i18n.Join.IncorrectCodeBody, "OK");
            }
            else
            {
                await _dialog.Alert(i18n.Global.Error, result.Message, "OK");
            }
            IsLoading = false;
        }

        public string FamilyCode { get => _familyCode; set => SetProperty(ref _familyCode, value); }

        public void OnAppearing()
        {
            _firebaseAnalyticsService.SetCurrentScreen("join_family", nameof(JoinFamilyViewModel));
            // A code from navigation or already typed wins. The saved code only fills an empty
            // field, so a deep-link code is not overwritten each time the page appears.
            if (string.IsNullOrWhiteSpace(FamilyCode) && !string.IsNullOrWhiteSpace(_settings.FamilyCode))
            {
                FamilyCode = _settings.FamilyCode;
            }
        }
    }
}
