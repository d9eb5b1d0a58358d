/*
 * Runs the subscription purchase screen. On appearing it checks for in-app billing support,
 * resolves any pending purchase and then loads the product price into Package. A pending check
 * with an OK status, or a successful purchase from JoinNowCommand, leads to GetDeviceGroup.
 * GetDeviceGroup uses the group cached in settings, or fetches and caches one, then navigates to
 * device naming with its code. Failures go through OnError, which shows an alert and then
 * navigates to the landing page. IsLoading covers the initial load and PaymentLoading covers a
 * purchase.
 */
using Allevex.Mobile.Config;
using Allevex.Mobile.i18n;
using Allevex.Mobile.Services.Dialog;
using Allevex.Mobile.Services.DeviceGroup;
using Allevex.Mobile.Services.Payment;
using Allevex.Mobile.Settings;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Threading.Tasks;
using Allevex.Mobile.Services.DeviceGroup.Model;
using Allevex.Mobile.Services.Payment.Models;
using Plugin.InAppBilling;
using Allevex.Mobile.Services.Firebase;
using System.Net;

namespace Allevex.Mobile.ViewModels
{
    public class PackagesPageViewModel : BaseViewModel
    {
        private readonly IPaymentService _payment;
        private readonly IDialogService _dialog;
        private readonly IDeviceGroupService _deviceGroup;
        private readonly IAllevexSettings _settings;
        private readonly IFirebaseAnalyticsService _firebaseAnalyticsService;
        private InAppPackageModel _package;
        private bool _paymentLoading;

        public ICommand TermsClickedCommand { get; }
        public ICommand PrivacyClickedCommand { get; }
        public ICommand JoinNowCommand { get; }

        public PackagesPageViewModel()
        {
            _payment = DependencyService.Get<IPaymentService>();
            _dialog = DependencyService.Get<IDialogService>();
            _deviceGroup = DependencyService.Get<IDeviceGroupService>();
            _settings = DependencyService.Get<IAllevexSettings>();
            _firebaseAnalyticsService = DependencyService.Get<IFirebaseAnalyticsService>();

            // The configured web URL is concatenated directly with "terms" or "policy" and no
            // separator is inserted, so the base value decides the final path.
            TermsClickedCommand = new Command(async () => await Launcher.OpenAsync(new Uri(ConfigContainer.Instance.WebUrl + "terms")));
            PrivacyClickedCommand = new Command(async () => await Launcher.OpenAsync(new Uri(ConfigContainer.Instance.WebUrl + "policy")));
            JoinNowCommand = new Command(async () => await OnJoinNowClicked());
        }

        public InAppPackageModel Package
        {
            get => _package;
            private set
            {
                SetProperty(ref _package, value);
            }
        }

        public bool PaymentLoading
        {
            get => _paymentLoading;
            private set
            {
                SetProperty(ref _paymentLoading, value);
            }
        }

        public  async Task OnAppearing()
        {
            IsLoading = true;
            _firebaseAnalyticsService.SetCurrentScreen("packages", nameof(PackagesPageViewModel));


            // When billing is unsupported, OnError shows an alert and navigates to the landing
            // page before IsLoading is cleared.
            if (CrossInAppBilling.IsSupported)
                await GetPackageInformation();
            else
                await OnError(Packages.InAppBillingNotSupported);
            
            IsLoading = false;
        }

        private async Task GetPackageInformation()
        {
            // Only an OK status triggers the group and navigation step. A non-OK status with a
            // blank message is passed over silently. The price lookup below runs in every case.
            var checkPending = await _payment.CheckPendingPurchase();

            if (checkPending.Status == HttpStatusCode.OK)
            {
                await GetDeviceGroup();
            }
            else if (!string.IsNullOrWhiteSpace(checkPending.Message))
            {
                await OnError(checkPending.Message);
            }

            await GetSubscriptionPrice();
        }

        private async Task GetSubscriptionPrice()
        {
            // The price comes from two steps: first the product id, then the store details for
            // that id. Failure at either step, or a blank price, goes to OnError and leaves
            // Package unchanged.
            var productId = await _payment.GetProductIdAsync();

            if(!productId.IsSuccess)
            {
                await OnError(Packages.GetPackagesFailed);
                return;
            }

            var package = await _payment.GetPackageDetails(productId.Data);

            if (package.IsSuccess && !string.IsNullOrWhiteSpace(package.Data.Price))
            {
                Package = package.Data;
            }
            else
            {
                await OnError(Packages.GetPackagesFailed);
            }
        }

        private async Task OnJoinNowClicked()
        {
            PaymentLoading = true;
            // The product id comes from the Package loaded during OnAppearing.
            var purchaseResult = await _payment.Purchase(Package.ProductId);

            if (purchaseResult.IsSuccess)
            {
                // The success and failure analytics events are sent before navigation or the error
                // dialog, so they are recorded even if the user leaves the page.
                _firebaseAnalyticsService.SendEvent("in_app_purchase");
                await GetDeviceGroup();
            }
            else
            {
                _firebaseAnalyticsService.SendEvent("in_app_purchase_failed");
                await OnError(purchaseResult.Message);
            }
            // The flag is cleared only after the navigation or the error dialog and redirect have
            // been awaited.
            PaymentLoading = false;
        }

        private async Task GetDeviceGroup()
        {
            // A group already in settings avoids a server call. Otherwise the group is fetched by
            // the stored ReferenceId and saved, so later calls take this first branch. The group
            // code reaches NameDevicePage as the familyCode query parameter.
            if (_settings.DeviceGroup != null)
            {
               await Shell.Current.GoToAsync("NameDevicePage?familyCode=" + _settings.DeviceGroup.Code);
            }
            else
            {
                var response = await _deviceGroup.GetDeviceGroupAsync(new DeviceGroupQueryModel { ReferenceId = _settings.ReferenceId });

                if (response.IsSuccess)
                {
                    _settings.DeviceGroup = response.Data;
                    await Shell.Current.GoToAsync("NameDevicePage?familyCode=" + _settings.DeviceGroup.Code);
                }
                else
                {
                    // The server message is appended to a fixed English sentence rather than to a
                    // localized string.
                    await OnError("There is a problem with creating your group code. Please contact support. Error code:" + response.Message);
                }
            };
        }

        private async Task OnError(string errorMessage)
        {
            // The alert is awaited first, so the "///" absolute Shell route replaces the
            // navigation stack only after the user dismisses the dialog.
            await _dialog.Alert(Global.Error, errorMessage, "OK");
            await Shell.Current.GoToAsync("///LandingPage");
        }
    }
}
