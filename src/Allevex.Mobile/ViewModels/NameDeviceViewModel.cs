/*
 * Registers this device in a family. It collects a device name and an optional profile photo, then
 * sends both with the family code and platform details to the device service. If creation
 * succeeds, the returned device and family ids, the invitation link, the name and the code are
 * written to settings. The photo is uploaded afterwards and the app switches to the home route. If
 * creation fails, the service message is shown and the user stays on the page with the values they
 * entered. IsLoading covers the whole submit.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Allevex.Mobile.Services.DeviceGroup;
using Allevex.Mobile.Services.DeviceGroup.Model;
using Allevex.Mobile.Services.Dialog;
using Allevex.Mobile.Services.Firebase;
using Allevex.Mobile.Services.Locations;
using Allevex.Mobile.Services.Photo;
using Allevex.Mobile.Settings;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Allevex.Mobile.ViewModels
{
    public class NameDeviceViewModel : BaseViewModel
    {
        private readonly IAllevexSettings _settings = DependencyService.Get<IAllevexSettings>();
        private readonly IDeviceService _device = DependencyService.Get<IDeviceService>();
        private readonly IDialogService _dialog = DependencyService.Get<IDialogService>();
        private readonly IFirebaseAnalyticsService _firebaseAnalyticsService
            = DependencyService.Get<IFirebaseAnalyticsService>();
        private readonly ILocationTrackerService _locationService
            = DependencyService.Get<ILocationTrackerService>();
        private readonly IPhotoService _photoService
            = DependencyService.Get<IPhotoService>();
        private string _photoPath;
        private string _deviceName;
        private string _familyCode;

        public ICommand NextCommand { get; }
        public ICommand SetProfilePictureCommand { get; }
        public ICommand TakeProfilePictureCommand { get; }

        public string PhotoPath
        {
            get => _photoPath;
            set => SetProperty(ref _photoPath, value);
        }

        public NameDeviceViewModel()
        {
            SetProfilePictureCommand = new Command(async () => await SetPhotoAsync());
            TakeProfilePictureCommand = new Command(async () => await TakePhotoAsync());
            // The photo path starts as the default picture, so a photo is always sent for upload
            // even if the user never picks or takes one.
            PhotoPath = PhotoService.DefaultProfilePicture;
            NextCommand = new Command(async () => await SubmitNameAsync());
        }

        public void OnAppearing()
        {
            _firebaseAnalyticsService.SetCurrentScreen("name_device", nameof(NameDeviceViewModel));
        }

        private async Task SetPhotoAsync()
        {
            var profilePicturePath = await _photoService.PickPhotoAsync();

            // A null or empty path, for example when picking is cancelled, leaves the previous
            // photo in place.
            if (!string.IsNullOrEmpty(profilePicturePath))
            {
                PhotoPath = profilePicturePath;
            }
        }

        private async Task TakePhotoAsync()
        {
            var profilePicturePath = await _photoService.TakePhotoAsync();

            // Same rule as picking: a cancelled capture keeps the current photo.
            if (!string.IsNullOrEmpty(profilePicturePath))
            {
                PhotoPath = profilePicturePath;
            }
        }

        private async Task SubmitNameAsync()
        {
            IsLoading = true;
            var newDeviceModel = new CreateDeviceModel
            {
                FamilyCode = FamilyCode,
                Name = DeviceName,
                LastestAppVersion = VersionTracking.CurrentVersion,
                PushRegistrationId = _settings.PushNotificationId,
                SystemVendor = Device.RuntimePlatform == "Android" ? SystemVendor.Android : SystemVendor.Ios,
                SystemVersion = DeviceInfo.VersionString
            };
            var response = await _device.CreateDevice(newDeviceModel);
            if (response.IsSuccess)
            {
                // Ids are logged as strings because the analytics event takes a string dictionary.
                _firebaseAnalyticsService.SendEvent("device_created", new System.Collections.Generic.Dictionary<string, string>
                {
                    { "deviceId", response.Data.DeviceId.ToString() },
                    { "familyId", response.Data.FamilyId.ToString() }
                });

                // These settings are written only after the server confirms creation, so
                // JoinedFamily is never set for a device that has no server record.
                _settings.JoinedFamily = true;
                _settings.DeviceName = DeviceName;
                _settings.DeviceId = response.Data.DeviceId.ToString();
                _settings.FamilyId = response.Data.FamilyId.ToString();
                _settings.InvitationLink = response.Data.InvitationLink;
                _settings.FamilyCode = FamilyCode;

                // The upload runs after the ids are saved and before navigation. Navigation waits
                // for the upload to finish.
                await _photoService.UploadPhotoAsync(PhotoPath);

                // The "///" prefix makes HomePage an absolute Shell route, replacing the join and
                // naming pages on the stack so that Back does not return to them.
                await Shell.Current.GoToAsync("///HomePage", false);
                IsLoading = false;
            }
            else
            {
                await _dialog.Alert("Error", response.Message, "OK");
                IsLoading = false;
            }
        }

        public string DeviceName { get => _deviceName; set => SetProperty(ref _deviceName, value); }
        public string FamilyCode { get => _familyCode; set => SetProperty(ref _familyCode, value); }
    }
}
